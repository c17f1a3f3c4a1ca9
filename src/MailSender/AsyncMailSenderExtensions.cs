using System.Threading;
using System.Threading.Tasks;
using DotLiquid;
using MimeKit;
using PommaLabs.Thrower;

namespace Daltatra.Caravan.Common.MailSender
{
    /// <summary>
    /// Exposes useful methods for sending mails.
    /// </summary>
    public static class AsyncMailSenderExtensions
    {
        /// <summary>
        /// Sends an email using the specified template.
        /// </summary>
        /// <param name="mailSender">Mail sender.</param>
        /// <param name="mail">MIME message to send.</param>
        /// <param name="templateName">Template which has to be used.</param>
        /// <param name="localVariables">Template local variables.</param>
        /// <param name="cancellationToken">Execution cancellation token.</param>
        public static async Task SendMailFromTemplateAsync(
            this IAsyncMailSender mailSender,
            MimeMessage mail,
            string templateName,
            Hash localVariables,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation comes before the template is loaded, so a bad message never costs a
            // template parse or render.
            AbstractMailSender.CheckSendMail(mailSender, mail);
            MailSenderExtensions.CheckSendMailFromTemplate(templateName, localVariables);

            // Local variables are applied to current template, thus creating body content.
            var body = mailSender.TemplatesManager.LoadTemplate(templateName).Render(localVariables);
            // A fresh builder holds only the HTML body, so any attachments or text body must come
            // through the builder overload.
            var bodyBuilder = new BodyBuilder { HtmlBody = body };

            // Message's body is replaced on each call.
            mail.Body = bodyBuilder.ToMessageBody();

            // Mail is finally sent.
            await mailSender.SendMailAsync(mail, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends an email using the specified template and the given body builder.
        /// </summary>
        /// <param name="mailSender">Mail sender.</param>
        /// <param name="mail">MIME message to send.</param>
        /// <param name="bodyBuilder">Body builder which will be used for generating message body.</param>
        /// <param name="templateName">Template which has to be used.</param>
        /// <param name="localVariables">Template local variables.</param>
        /// <param name="cancellationToken">Execution cancellation token.</param>
        public static async Task SendMailFromTemplateAsync(
            this IAsyncMailSender mailSender,
            MimeMessage mail,
            BodyBuilder bodyBuilder,
            string templateName,
            Hash localVariables,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The order matters: the mail is checked for null before CheckSendMailWithBuilder
            // reads mail.Body.
            AbstractMailSender.CheckSendMail(mailSender, mail);
            MailSenderExtensions.CheckSendMailFromTemplate(templateName, localVariables);
            MailSenderExtensions.CheckSendMailWithBuilder(mail, bodyBuilder);

            // Local variables are applied to current template, thus creating body content.
            var body = mailSender.TemplatesManager.LoadTemplate(templateName).Render(localVariables);
            // This overwrites any HtmlBody the caller already put on the builder; its attachments
            // and text body are kept.
            bodyBuilder.HtmlBody = body;

            // Message's body is replaced on each call.
            mail.Body = bodyBuilder.ToMessageBody();

            // Mail is finally sent.
            await mailSender.SendMailAsync(mail, cancellationToken).ConfigureAwait(false);
        }
    }
}
