/*
 * Runs the mail senders against an in-process SMTP server bound to loopback on a random port.
 * xUnit makes a new instance for each test, so each test gets its own server and disposes it
 * afterwards. SmtpMailSender is built from parameters, from an async client builder and from a
 * sync builder. The tests cover plain sends, template sends that render the Liquid template into
 * the HTML body, the checks on parameters and mails, and FakeMailSender, which keeps sent mails in
 * a list instead of delivering them.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging.Simple;
using Daltatra.Caravan.Common.MailSender;
using Daltatra.Caravan.Common.MailSender.Templating;
using DotLiquid;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using netDumbster.smtp;
using Xunit;

namespace Daltatra.Caravan.Common.Tests
{
    public sealed class MailSenderTests : IDisposable
    {
        private static readonly string TemplatesPath = Path.Combine(AppContext.BaseDirectory, "Templates");

        /// <summary>
        /// A random port avoids clashing with anything already listening; Parameters reads the
        /// chosen port back from the server configuration.
        /// </summary>
        private readonly SimpleSmtpServer _server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>
        /// Parameters is a property, not a field, so each read builds a new object; tests that
        /// change their copy, as the authentication and parameter-check tests do, leave later reads
        /// untouched.
        /// </summary>
        private SmtpClientParameters Parameters => new SmtpClientParameters
        {
            Host = "127.0.0.1",
            Port = _server.Configuration.Port,
            SecureSocketOptions = SecureSocketOptions.None
        };

        /// <summary>
        /// When text is null no body is set, which the template sends need, since a template send
        /// with a BodyBuilder is refused for a mail that already has a body.
        /// </summary>
        private static MimeMessage NewMail(string subject, string text = null)
        {
            var mail = new MimeMessage();
            mail.From.Add(MailboxAddress.Parse("caravan@example.com"));
            mail.To.Add(MailboxAddress.Parse("ann@example.com"));
            mail.Subject = subject;
            if (text != null)
            {
                mail.Body = new TextPart("plain") { Text = text };
            }
            return mail;
        }

        private MimeMessage ReceivedMail(string subject)
        {
            // Assert.Single with a predicate fails unless exactly one received mail has this
            // subject, so subjects must be unique within a test. The raw data is then parsed back
            // into a MimeMessage so that its bodies can be compared.
            var received = Assert.Single(_server.ReceivedEmail, mail => mail.Subject == subject);
            Assert.Equal("ann@example.com", Assert.Single(received.ToAddresses).Address);
            return MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(received.Data)));
        }

        [Fact]
        public async Task SmtpMailSenderSendsMailsToTheServer()
        {
            var sender = new SmtpMailSender(Parameters, new NoOpLogger(), new NotSupportedMailTemplatesManager());

            sender.SendMail(NewMail("sync", "first"));
            await sender.SendMailAsync(NewMail("async", "second"));

            Assert.Equal(2, _server.ReceivedEmailCount);
            // Trim drops any white space that the round trip through the server adds around the
            // text.
            Assert.Equal("first", ReceivedMail("sync").TextBody.Trim());
            Assert.Equal("second", ReceivedMail("async").TextBody.Trim());
        }

        [Fact]
        public async Task SmtpClientsAuthenticateOnlyWhenAUserNameIsSet()
        {
            // A password without a user name must leave the client unauthenticated.
            var anonymousParameters = Parameters;
            anonymousParameters.Password = "secret";
            var anonymous = new SmtpMailSender(anonymousParameters, new NoOpLogger(), new NotSupportedMailTemplatesManager());
            var namedParameters = Parameters;
            namedParameters.UserName = "ann";
            namedParameters.Password = "secret";
            var named = new SmtpMailSender(namedParameters, new NoOpLogger(), new NotSupportedMailTemplatesManager());

            // The test server serves one connection at a time, so each client disconnects first.
            foreach (var (sender, authenticated) in new[] { (anonymous, false), (named, true) })
            {
                // Each builder returns a client that is already connected, and authenticated only
                // when the parameters carry a user name.
                using (var client = sender.SmtpClientBuilder())
                {
                    Assert.Equal(authenticated, client.IsAuthenticated);
                    client.Disconnect(true);
                }
                using (var client = await sender.AsyncSmtpClientBuilder(CancellationToken.None))
                {
                    Assert.Equal(authenticated, client.IsAuthenticated);
                    await client.DisconnectAsync(true);
                }
            }
        }

        [Fact]
        public async Task SmtpMailSenderSendsThroughTheCallersClient()
        {
            var port = _server.Configuration.Port;
            // Here the caller's builder holds the connection details; the sync send below also
            // goes through this async builder.
            AsyncSmtpClientBuilder builder = async ct =>
            {
                var client = new SmtpClient();
                await client.ConnectAsync("127.0.0.1", port, SecureSocketOptions.None, ct);
                return client;
            };
            var sender = new SmtpMailSender(builder, new NoOpLogger(), new NotSupportedMailTemplatesManager());

            await sender.SendMailAsync(NewMail("built", "body"));
            sender.SendMail(NewMail("built again", "body"));

            Assert.Equal(2, _server.ReceivedEmailCount);
            Assert.Equal("body", ReceivedMail("built").TextBody.Trim());
            Assert.Equal("body", ReceivedMail("built again").TextBody.Trim());
        }

        [Fact]
        public void SmtpParametersAreChecked()
        {
            var log = new NoOpLogger();
            var templates = new NotSupportedMailTemplatesManager();
            var parameters = Parameters;

            // A host of only white space fails the same check as an empty one.
            parameters.Host = " ";
            Assert.Throws<ArgumentException>(() => new SmtpMailSender(parameters, log, templates));
            parameters.Host = "127.0.0.1";
            // A negative port is out of range and gives ArgumentOutOfRangeException, not
            // ArgumentException.
            parameters.Port = -1;
            Assert.Throws<ArgumentOutOfRangeException>(() => new SmtpMailSender(parameters, log, templates));
            parameters.Port = 25;
            // A value outside the members that SecureSocketOptions defines is refused with
            // ArgumentException.
            parameters.SecureSocketOptions = (SecureSocketOptions)99;
            Assert.Throws<ArgumentException>(() => new SmtpMailSender(parameters, log, templates));
            Assert.Throws<ArgumentNullException>(() => new SmtpMailSender((SmtpClientParameters)null, log, templates));
            // The logger is required: passing null for it throws even when the parameters are
            // valid.
            Assert.Throws<ArgumentNullException>(() => new SmtpMailSender(Parameters, null, templates));
        }

        [Fact]
        public void TemplateIsRenderedIntoTheHtmlBodyAndSent()
        {
            var sender = new SmtpMailSender(Parameters, new NoOpLogger(), new LocalMailTemplatesManager(TemplatesPath));

            sender.SendMailFromTemplate(NewMail("welcome"), "welcome", Hash.FromAnonymousObject(new { name = "Ann" }));

            // The heading comes from the template's include and the greeting from the name
            // variable; Trim removes the line feed that ends the rendered template.
            Assert.Equal("<h1>Caravan</h1>\n<p>Hello Ann!</p>", ReceivedMail("welcome").HtmlBody.Trim());
        }

        [Fact]
        public async Task TemplateSendsKeepTheBodyBuildersTextBody()
        {
            var sender = new FakeMailSender(new NoOpLogger(), new LocalMailTemplatesManager(TemplatesPath));
            var variables = Hash.FromAnonymousObject(new { name = "Bob" });

            // With a BodyBuilder, the sender keeps the builder's TextBody and puts the rendered
            // template in HtmlBody. Without one, as in the third send, the mail gets no text body.
            sender.SendMailFromTemplate(NewMail("sync"), new BodyBuilder { TextBody = "plain sync" }, "welcome", variables);
            await sender.SendMailFromTemplateAsync(NewMail("async"), new BodyBuilder { TextBody = "plain async" }, "welcome", variables);
            await sender.SendMailFromTemplateAsync(NewMail("async html"), "welcome", variables);

            Assert.Equal(3, sender.SentMails.Count);
            Assert.Equal("plain sync", sender.SentMails[0].TextBody);
            Assert.Equal("plain async", sender.SentMails[1].TextBody);
            Assert.Null(sender.SentMails[2].TextBody);
            Assert.All(sender.SentMails, mail => Assert.Contains("<p>Hello Bob!</p>", mail.HtmlBody));
        }

        [Fact]
        public async Task FakeMailSenderRecordsMailsUntilReset()
        {
            var sender = new FakeMailSender(new NoOpLogger(), new NotSupportedMailTemplatesManager());
            var first = NewMail("first", "body");
            var second = NewMail("second", "body");

            sender.SendMail(first);
            await sender.SendMailAsync(second);
            // SentMails holds the same message instances in send order, and Reset empties it.
            Assert.Equal(new[] { first, second }, sender.SentMails);

            sender.Reset();
            Assert.Empty(sender.SentMails);
        }

        [Fact]
        public async Task InvalidMailsAreRejectedBeforeAnyClientIsBuilt()
        {
            var clientsBuilt = 0;
            // This constructor takes a sync builder; the counter staying at zero shows that every
            // check runs before a client is built, so a bad mail never opens a connection.
            var sender = new SmtpMailSender(() => { clientsBuilt++; return new SmtpClient(); }, new NoOpLogger(), new NotSupportedMailTemplatesManager());
            var noFrom = NewMail("no from", "body");
            noFrom.From.Clear();
            // With its recipients only in Cc the mail is refused, so at least one To address is
            // required.
            var onlyCc = NewMail("only cc", "body");
            onlyCc.Cc.AddRange(onlyCc.To);
            onlyCc.To.Clear();

            Assert.Throws<ArgumentNullException>(() => sender.SendMail(null));
            Assert.Throws<ArgumentException>(() => sender.SendMail(noFrom));
            Assert.Throws<ArgumentException>(() => sender.SendMail(onlyCc));
            await Assert.ThrowsAsync<ArgumentNullException>(() => sender.SendMailAsync(null));
            await Assert.ThrowsAsync<ArgumentException>(() => sender.SendMailAsync(noFrom));
            await Assert.ThrowsAsync<ArgumentException>(() => sender.SendMailAsync(onlyCc));
            Assert.Equal(0, clientsBuilt);
        }

        [Fact]
        public async Task InvalidTemplateSendsAreRejectedBeforeSending()
        {
            var sender = new FakeMailSender(new NoOpLogger(), new LocalMailTemplatesManager(TemplatesPath));
            var variables = new Hash();

            Assert.Throws<ArgumentNullException>(() => sender.SendMailFromTemplate(null, "welcome", variables));
            Assert.Throws<ArgumentException>(() => sender.SendMailFromTemplate(NewMail("blank"), " ", variables));
            Assert.Throws<ArgumentNullException>(() => sender.SendMailFromTemplate(NewMail("null variables"), "welcome", null));
            // A mail that already has a body cannot be combined with a BodyBuilder in a template
            // send.
            Assert.Throws<ArgumentException>(() => sender.SendMailFromTemplate(NewMail("has body", "body"), new BodyBuilder(), "welcome", variables));
            // A null BodyBuilder is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => sender.SendMailFromTemplate(NewMail("no builder"), null, "welcome", variables));
            await Assert.ThrowsAsync<ArgumentException>(() => sender.SendMailFromTemplateAsync(NewMail("blank"), "", variables));
            await Assert.ThrowsAsync<ArgumentNullException>(() => sender.SendMailFromTemplateAsync(NewMail("null variables"), new BodyBuilder(), "welcome", null));
            await Assert.ThrowsAsync<ArgumentException>(() => sender.SendMailFromTemplateAsync(NewMail("has body", "body"), new BodyBuilder(), "welcome", variables));
            // No refused call reached the fake sender's list.
            Assert.Empty(sender.SentMails);
        }
    }
}
