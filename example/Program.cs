/*
 * Sends one welcome mail. It builds a template manager over the Templates folder next to the
 * binary and an SMTP sender from the HOST and PORT arguments, then hands a MIME message to the
 * sender, which renders the "welcome" template into its body with the recipient as the name
 * variable.
 */
using System;
using System.IO;
using Common.Logging;
using Daltatra.Caravan.Common.MailSender;
using Daltatra.Caravan.Common.MailSender.Templating;
using DotLiquid;
using MimeKit;

namespace Daltatra.Caravan.Common.Example
{
    /// <summary>
    /// Sends one mail from the "welcome" template: dotnet run --project example -- HOST PORT TO
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Entry point.
        /// </summary>
        public static int Main(string[] args)
        {
            // Exactly three arguments are needed; any other count prints the usage and returns 1
            // before anything is built.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: dotnet run --project example -- HOST PORT TO");
                return 1;
            }

            var log = LogManager.GetLogger("example");
            var templatesManager = new LocalMailTemplatesManager(Path.Combine(AppContext.BaseDirectory, "Templates"));
            // int.Parse throws on a non-numeric PORT, so that mistake ends the run with an
            // exception, not with exit code 1.
            var parameters = new SmtpClientParameters { Host = args[0], Port = int.Parse(args[1]) };
            var mailSender = new SmtpMailSender(parameters, log, templatesManager);

            var mail = new MimeMessage();
            mail.From.Add(MailboxAddress.Parse("caravan@example.com"));
            mail.To.Add(MailboxAddress.Parse(args[2]));
            mail.Subject = "Welcome";
            mailSender.SendMailFromTemplate(mail, "welcome", Hash.FromAnonymousObject(new { name = args[2] }));

            Console.WriteLine($"Sent the welcome mail to {args[2]} through {args[0]}:{args[1]}");
            return 0;
        }
    }
}
