/*
 * Holds the fixed texts that the argument checks of the mail senders, the send-from-template
 * extensions and the template managers put into their exceptions. Each text is an internal
 * compile-time constant, so it is visible only inside this assembly.
 */
namespace Daltatra.Caravan.Common.MailSender.Core
{
  internal static class ErrorMessages
  {
    #region Mail sender

    /// <summary>
    /// Used when the template name is null, empty or only white space, which is what
    /// CheckSendMailFromTemplate tests.
    /// </summary>
    internal const string MailSender_MissingTemplateName = "Template name must be specified";
    internal const string MailSender_NullLocalVariables = "Local variables container cannot be null";

    internal const string MailSender_NullMimeMessage = "Mime message cannot be null";
    internal const string MailSender_NullMailSender = "Mail sender cannot be null";

    internal const string MailSender_NullBodyBuilder = "Body builder cannot be null";
    /// <summary>
    /// Used when a mail sent with a body builder already has a body, since the rendered template
    /// replaces it.
    /// </summary>
    internal const string MailSender_NotNullMailBody = "When using a body builder and a template, mail body should not be specified, since it would be overwritten while applying the rendered template.";

    #endregion

    #region Templating

    internal const string Templating_MailTemplatesManager_MissingAbsolutePath = "Absolute path must be specified";
    internal const string Templating_MailTemplatesManager_MissingRootNamespace = "Root namespace must be specified";
    internal const string Templating_MailTemplatesManager_NotInitialized = "Manager must be initialized by calling SetTemplatesPath or SetTemplatesAssembly";
    internal const string Templating_MailTemplatesManager_NullAssembly = "Specified assembly cannot be null";
    /// <summary>
    /// The {0} placeholder is filled through string.Format with the full resource name or file path
    /// that a template manager could not find.
    /// </summary>
    internal const string Templating_MailTemplatesManager_TemplatePathNotFound = "Specified template path \"{0}\" was not found";
    internal const string Templating_MailTemplatesManager_NotSupported = "Current configuration does not support templates management";

    #endregion
  }
}
