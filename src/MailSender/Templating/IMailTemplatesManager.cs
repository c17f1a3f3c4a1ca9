using DotLiquid;

namespace Daltatra.Caravan.Common.MailSender.Templating
{
  /// <summary>
  /// Describes a component used to manage mail templates.
  /// </summary>
  public interface IMailTemplatesManager
  {
    /// <summary>
    /// Gets the template identified by the given path.
    /// </summary>
    /// <param name="templateName">The path of a template.</param>
    Template LoadTemplate(string templateName);
  }
}
