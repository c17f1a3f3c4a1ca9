using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Daltatra.Caravan.Common.MailSender.Templating;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using PommaLabs.Thrower;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// SMTP client parameters.
  /// </summary>
  public sealed class SmtpClientParameters
  {
    /// <summary>
    /// SMTP server host name.
    /// </summary>
    public string Host { get; set; }

    /// <summary>
    /// SMTP server port.
    /// </summary>
    public int Port { get; set; }

    /// <summary>
    /// SMTP user name.
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// SMTP password.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Secure socket options.
    /// </summary>
    public SecureSocketOptions SecureSocketOptions { get; set; } = SecureSocketOptions.Auto;
  }

  /// <summary>
  /// SMTP-based mail sender.
  /// </summary>
  public sealed class SmtpMailSender : AbstractMailSender
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SmtpMailSender"/> class.
    /// </summary>
    /// <param name="parameters">SMTP server parameters. They cannot be null.</param>
    /// <param name="log">The logger. It cannot be null.</param>
    /// <param name="templatesManager">Templates manager. It cannot be null.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="parameters"/> is <see langword="null"/>.</exception>
    public SmtpMailSender(SmtpClientParameters parameters, ILog log, IMailTemplatesManager templatesManager)
      : base(log, templatesManager)
    {
      // Port 0 passes the check because only negative ports are rejected.
      Raise.ArgumentNullException.IfIsNull(parameters, nameof(parameters));
      Raise.ArgumentException.IfIsNullOrWhiteSpace(parameters.Host, nameof(parameters.Host), "Host has not been specified");
      Raise.ArgumentOutOfRangeException.IfIsLess(parameters.Port, 0, nameof(parameters.Port));
      // Enum.IsDefined rejects values cast from integers that match no named option.
      Raise.ArgumentException.IfNot(Enum.IsDefined(typeof(SecureSocketOptions), parameters.SecureSocketOptions), nameof(parameters.SecureSocketOptions), "Invalid SSL options");

      // A new client is built, connected and authenticated on every send; there is no pooling.
      SmtpClientBuilder = () =>
      {
        Log.Trace($"SMTP client is connecting to {parameters.Host}...");

        // SMTP client configuration.
        var client = new SmtpClient();
        // The connection comes before the mechanism removal, because the server's mechanisms are
        // known only after connecting.
        client.Connect(parameters.Host, parameters.Port, parameters.SecureSocketOptions);
        Log.Trace($"SMTP client is connected to {parameters.Host}");

        // Note: since we don't have an OAuth2 token, disable
        // the XOAUTH2 authentication mechanism.
        client.AuthenticationMechanisms.Remove("XOAUTH2");

        // SMTP authentication, if needed.
        if (!string.IsNullOrWhiteSpace(parameters.UserName))
        {
          // Authentication runs only when a user name is given; a password without a user name is
          // ignored.
          Log.Trace($"SMTP client is authenticating with user name {parameters.UserName}...");
          var cred = new NetworkCredential(parameters.UserName, parameters.Password);
          try
          {
            client.Authenticate(cred);
          }
          catch
          {
            // A client that fails to authenticate is released here, as no caller gets it.
            client.Dispose();
            throw;
          }
          Log.Trace($"SMTP client is authenticated with user name {parameters.UserName}");
        }

        return client;
      };

      // This mirrors the synchronous builder step by step, so the two stay in line with each
      // other.
      AsyncSmtpClientBuilder = async cancellationToken =>
      {
        Log.Trace($"SMTP client is connecting to {parameters.Host}...");

        // SMTP client configuration.
        var client = new SmtpClient();
        await client.ConnectAsync(parameters.Host, parameters.Port, parameters.SecureSocketOptions, cancellationToken).ConfigureAwait(false);
        Log.Trace($"SMTP client is connected to {parameters.Host}");

        // Note: since we don't have an OAuth2 token, disable
        // the XOAUTH2 authentication mechanism.
        client.AuthenticationMechanisms.Remove("XOAUTH2");

        // SMTP authentication, if needed.
        if (!string.IsNullOrWhiteSpace(parameters.UserName))
        {
          Log.Trace($"SMTP client is authenticating with user name {parameters.UserName}...");
          var cred = new NetworkCredential(parameters.UserName, parameters.Password);
          try
          {
            await client.AuthenticateAsync(cred, cancellationToken).ConfigureAwait(false);
          }
          catch
          {
            // A client that fails to authenticate is released here, as no caller gets it.
            client.Dispose();
            throw;
          }
          Log.Trace($"SMTP client is authenticated with user name {parameters.UserName}");
        }

        return client;
      };
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SmtpMailSender"/> class.
    /// </summary>
    /// <param name="clientBuilder">SMTP client builder. It cannot be null.</param>
    /// <param name="log">The logger. It cannot be null.</param>
    /// <param name="templatesManager">Templates manager. It cannot be null.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="clientBuilder"/> is <see langword="null"/>.</exception>
    public SmtpMailSender(SmtpClientBuilder clientBuilder, ILog log, IMailTemplatesManager templatesManager)
      : base(log, templatesManager)
    {
      Raise.ArgumentNullException.IfIsNull(clientBuilder, nameof(clientBuilder));

      SmtpClientBuilder = clientBuilder;
      // The synchronous builder runs inline and the token is ignored, so connection work still
      // blocks the caller.
      AsyncSmtpClientBuilder = (ct) => Task.FromResult(clientBuilder());
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SmtpMailSender"/> class.
    /// </summary>
    /// <param name="clientBuilder">SMTP client builder. It cannot be null.</param>
    /// <param name="log">The logger. It cannot be null.</param>
    /// <param name="templatesManager">Templates manager. It cannot be null.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="clientBuilder"/> is <see langword="null"/>.</exception>
    public SmtpMailSender(AsyncSmtpClientBuilder clientBuilder, ILog log, IMailTemplatesManager templatesManager)
      : base(log, templatesManager)
    {
      Raise.ArgumentNullException.IfIsNull(clientBuilder, nameof(clientBuilder));

      // Calling .Result blocks, and any failure comes wrapped in an AggregateException.
      SmtpClientBuilder = () => clientBuilder(CancellationToken.None).Result;
      AsyncSmtpClientBuilder = clientBuilder;
    }

    /// <summary>
    /// Gets the SMTP client builder.
    /// </summary>
    public SmtpClientBuilder SmtpClientBuilder { get; }

    /// <summary>
    /// Gets the SMTP client builder, which supports async execution.
    /// </summary>
    public AsyncSmtpClientBuilder AsyncSmtpClientBuilder { get; }

    /// <inheritdoc/>
    protected override void SendMailInternal(MimeMessage mail)
    {
      // The using disposes the client even when Send throws, but Disconnect only runs on success.
      using (var client = SmtpClientBuilder())
      {
        Log.Trace($"SMTP client is sending a mail message from \"{mail.From}\" to \"{mail.To}\"...");
        client.Send(mail);
        Log.Trace($"SMTP client has sent a mail message from \"{mail.From}\" to \"{mail.To}\"");

        Log.Trace($"SMTP client is disconnecting...");
        client.Disconnect(true);
        Log.Trace($"SMTP client is disconnected");
      }
    }

    /// <inheritdoc/>
    protected override async Task SendMailAsyncInternal(MimeMessage mail, CancellationToken cancellationToken = default(CancellationToken))
    {
      // The token covers connection, sending and disconnection alike.
      using (var client = await AsyncSmtpClientBuilder(cancellationToken).ConfigureAwait(false))
      {
        Log.Trace($"SMTP client is sending a mail message from \"{mail.From}\" to \"{mail.To}\"...");
        await client.SendAsync(mail, cancellationToken).ConfigureAwait(false);
        Log.Trace($"SMTP client has sent a mail message from \"{mail.From}\" to \"{mail.To}\"");

        Log.Trace($"SMTP client is disconnecting...");
        await client.DisconnectAsync(true, cancellationToken).ConfigureAwait(false);
        Log.Trace($"SMTP client is disconnected");
      }
    }
  }
}
