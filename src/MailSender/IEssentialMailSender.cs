using Daltatra.Caravan.Common.MailSender.Templating;
using MimeKit;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// Describes an essential mail sender.
  /// </summary>
  public interface IEssentialMailSender
  {
    /// <summary>
    /// Gets the templates manager.
    /// </summary>
    IMailTemplatesManager TemplatesManager { get; }
  }
}
