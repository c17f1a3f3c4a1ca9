using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Daltatra.Caravan.Common.MailSender.Core;
using Daltatra.Caravan.Common.MailSender.Templating;
using MimeKit;
using PommaLabs.Thrower;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// Abstract mail sender.
  /// </summary>
  public abstract class AbstractMailSender : IMailSender, IAsyncMailSender
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AbstractMailSender"/> class.
    /// </summary>
    /// <param name="log">The logger. It cannot be null.</param>
    /// <param name="templatesManager">Templates manager. It cannot be null.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="log"/> is <see langword="null"/>.</exception>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="templatesManager"/> is <see langword="null"/>.</exception>
    protected AbstractMailSender(ILog log, IMailTemplatesManager templatesManager)
    {
      // Both checks run before any state is set, so a half-built sender is never observable.
      Raise.ArgumentNullException.IfIsNull(log, nameof(log));
      Raise.ArgumentNullException.IfIsNull(templatesManager, nameof(templatesManager));

      Log = log;
      TemplatesManager = templatesManager;
    }

    /// <summary>
    /// Gets the logger.
    /// </summary>
    protected ILog Log { get; }

    /// <summary>
    /// Gets the templates manager.
    /// </summary>
    public IMailTemplatesManager TemplatesManager { get; }

    /// <summary>
    /// Sends the given MIME message.
    /// </summary>
    /// <param name="mail">MIME message to be sent.</param>
    public void SendMail(MimeMessage mail)
    {
      // Validation runs here rather than in the subclasses, so every subclass gets the same sender
      // and recipient rules without repeating them.
      CheckSendMail(this, mail);
      SendMailInternal(mail);
    }

    /// <summary>
    /// Sends the given MIME message.
    /// </summary>
    /// <param name="mail">MIME message to be sent.</param>
    /// <param name="cancellationToken">Execution cancellation token.</param>
    public async Task SendMailAsync(MimeMessage mail, CancellationToken cancellationToken = default(CancellationToken))
    {
      // The checks throw synchronously on this path, before the first await; a caller sees the
      // ArgumentException inside the returned task because the method is async.
      CheckSendMail(this, mail);
      await SendMailAsyncInternal(mail, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// This method is typically used for counting mail messages sent in unit tests.
    /// </summary>
    /// <param name="mail">Message to be sent.</param>
    protected abstract void SendMailInternal(MimeMessage mail);

    /// <summary>
    /// This method is typically used for counting mail messages sent in unit tests.
    /// </summary>
    /// <param name="mail">Message to be sent.</param>
    /// <param name="cancellationToken">Execution cancellation token.</param>
    protected abstract Task SendMailAsyncInternal(MimeMessage mail, CancellationToken cancellationToken = default(CancellationToken));

    /// <summary>
    /// Shared by the SMTP sender, the fake sender and the template extensions, so all send paths
    /// reject the same inputs. The mail must be non-null and have at least one From and one To
    /// address; Cc or Bcc alone does not satisfy the recipient rule.
    /// </summary>
    internal static void CheckSendMail(IEssentialMailSender mailSender, MimeMessage mail)
    {
      Raise.ArgumentNullException.IfIsNull(mailSender, nameof(mailSender), ErrorMessages.MailSender_NullMailSender);
      Raise.ArgumentNullException.IfIsNull(mail, nameof(mail), ErrorMessages.MailSender_NullMimeMessage);
      // From is checked before To, so a message missing both reports the sender first.
      Raise.ArgumentException.If(mail.From.Count == 0, nameof(mail.From), "At least one sender should be specified");
      Raise.ArgumentException.If(mail.To.Count == 0, nameof(mail.To), "At least one recipient should be specified");
    }
  }
}
