using System;
using DotLiquid;
using Daltatra.Caravan.Common.MailSender.Core;
using MimeKit;
using PommaLabs.Thrower;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// Exposes useful methods for sending mails.
  /// </summary>
  public static class MailSenderExtensions
  {
    /// <summary>
    /// Sends an email using the specified template.
    /// </summary>
    /// <param name="mailSender">Mail sender.</param>
    /// <param name="mail">MIME message to send.</param>
    /// <param name="templateName">Template which has to be used.</param>
    /// <param name="localVariables">Template local variables.</param>
    public static void SendMailFromTemplate(this IMailSender mailSender, MimeMessage mail, string templateName, Hash localVariables)
    {
      // The synchronous twin of the async extension; the send itself validates the mail again.
      AbstractMailSender.CheckSendMail(mailSender, mail);
      CheckSendMailFromTemplate(templateName, localVariables);

      // Local variables are applied to current template, thus creating body content.
      var body = mailSender.TemplatesManager.LoadTemplate(templateName).Render(localVariables);
      // The new builder carries only HTML, so nothing else that was set on a previous body
      // survives.
      var bodyBuilder = new BodyBuilder { HtmlBody = body };

      // Message's body is replaced on each call.
      mail.Body = bodyBuilder.ToMessageBody();

      // Mail is finally sent.
      mailSender.SendMail(mail);
    }

    /// <summary>
    /// Sends an email using the specified template and the given body builder.
    /// </summary>
    /// <param name="mailSender">Mail sender.</param>
    /// <param name="mail">MIME message to send.</param>
    /// <param name="bodyBuilder">Body builder which will be used for generating message body.</param>
    /// <param name="templateName">Template which has to be used.</param>
    /// <param name="localVariables">Template local variables.</param>
    public static void SendMailFromTemplate(this IMailSender mailSender, MimeMessage mail, BodyBuilder bodyBuilder, string templateName, Hash localVariables)
    {
      // The builder overload requires mail.Body to be null, so a message already holding a body is
      // rejected rather than silently overwritten.
      AbstractMailSender.CheckSendMail(mailSender, mail);
      CheckSendMailFromTemplate(templateName, localVariables);
      CheckSendMailWithBuilder(mail, bodyBuilder);

      // Local variables are applied to current template, thus creating body content.
      var body = mailSender.TemplatesManager.LoadTemplate(templateName).Render(localVariables);
      bodyBuilder.HtmlBody = body;

      // Message's body is replaced on each call.
      mail.Body = bodyBuilder.ToMessageBody();

      // Mail is finally sent.
      mailSender.SendMail(mail);
    }

    /// <summary>
    /// A whitespace-only name is rejected like null. An empty Hash is accepted and renders the
    /// template with no variables.
    /// </summary>
    internal static void CheckSendMailFromTemplate(string templateName, Hash localVariables)
    {
      Raise.ArgumentException.IfIsNullOrWhiteSpace(templateName, nameof(templateName), ErrorMessages.MailSender_MissingTemplateName);
      Raise.ArgumentNullException.IfIsNull(localVariables, nameof(localVariables), ErrorMessages.MailSender_NullLocalVariables);
    }

    internal static void CheckSendMailWithBuilder(MimeMessage mail, BodyBuilder bodyBuilder)
    {
      // This reads mail.Body, so callers must run the null check on mail first.
      Raise.ArgumentException.If(mail.Body != null, nameof(mail), ErrorMessages.MailSender_NotNullMailBody);
      Raise.ArgumentNullException.IfIsNull(bodyBuilder, nameof(bodyBuilder), ErrorMessages.MailSender_NullBodyBuilder);
    }
  }
}
