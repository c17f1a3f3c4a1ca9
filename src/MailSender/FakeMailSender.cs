using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Daltatra.Caravan.Common.MailSender.Templating;
using MimeKit;
using PommaLabs.Thrower;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// Fake mail sender, useful for unit tests.
  /// </summary>
  public sealed class FakeMailSender : IMailSender, IAsyncMailSender
  {
    /// <summary>
    /// Stored but never read by the fake sender, so nothing is logged.
    /// </summary>
    private readonly ILog _log;

    /// <summary>
    /// Initializes a new instance of the <see cref="FakeMailSender"/> class.
    /// </summary>
    /// <param name="log">The logger. It cannot be null.</param>
    /// <param name="templatesManager">Templates manager. It cannot be null.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="log"/> is <see langword="null"/>.</exception>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="templatesManager"/> is <see langword="null"/>.</exception>
    public FakeMailSender(ILog log, IMailTemplatesManager templatesManager)
    {
      Raise.ArgumentNullException.IfIsNull(log, nameof(log));
      Raise.ArgumentNullException.IfIsNull(templatesManager, nameof(templatesManager));

      _log = log;
      TemplatesManager = templatesManager;
    }

    /// <summary>
    /// Sent mails. Mails are saved only when using SendMail or SendMailAsync method.
    /// </summary>
    public IList<MimeMessage> SentMails { get; } = new List<MimeMessage>();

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
      // It runs the same checks as the real senders, so tests fail on the same invalid messages.
      AbstractMailSender.CheckSendMail(this, mail);
      // The message instance itself is stored, so later changes to it show in SentMails. The list
      // is a plain List, which is not safe for concurrent sends.
      SentMails.Add(mail);
    }

    /// <summary>
    /// Sends the given MIME message.
    /// </summary>
    /// <param name="mail">MIME message to be sent.</param>
    /// <param name="cancellationToken">Execution cancellation token.</param>
    public Task SendMailAsync(MimeMessage mail, CancellationToken cancellationToken = default(CancellationToken))
    {
      AbstractMailSender.CheckSendMail(this, mail);
      SentMails.Add(mail);
      // Already completed, so awaiting callers continue synchronously. The cancellation token is
      // ignored.
      return Task.FromResult(0);
    }

    /// <summary>
    /// Clears any state possibly assumed by the fake mail sender.
    /// </summary>
    public void Reset()
    {
      // Only the recorded messages are cleared; the templates manager is kept.
      SentMails.Clear();
    }
  }
}
