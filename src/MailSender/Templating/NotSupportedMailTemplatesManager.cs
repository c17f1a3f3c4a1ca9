using System;
using DotLiquid;
using Daltatra.Caravan.Common.MailSender.Core;

namespace Daltatra.Caravan.Common.MailSender.Templating
{
    /// <summary>
    /// Templates manager which does not support templates. Useful when you don't need templates.
    /// </summary>
    public sealed class NotSupportedMailTemplatesManager : IMailTemplatesManager
  {
        /// <summary>
        /// This method always throws a <see cref="NotSupportedException"/>.
        /// </summary>
        /// <param name="templateName">Not used.</param>
        /// <returns>This method does not return.</returns>
        /// <exception cref="NotSupportedException">This method always throws a <see cref="NotSupportedException"/>.</exception>
        public Template LoadTemplate(string templateName)
    {
            // Every call throws, so any template send fails while this manager is in use.
            throw new NotSupportedException(ErrorMessages.Templating_MailTemplatesManager_NotSupported);
        }
    }
}
