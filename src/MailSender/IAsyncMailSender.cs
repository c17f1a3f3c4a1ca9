using MimeKit;
using System.Threading.Tasks;
using System.Threading;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// Describes an asynchronous mail sender.
  /// </summary>
  public interface IAsyncMailSender : IEssentialMailSender
  {
    /// <summary>
    /// Sends the given MIME message.
    /// </summary>
    /// <param name="mail">MIME message to be sent.</param>
    /// <param name="cancellationToken">Execution cancellation token.</param>
    Task SendMailAsync(MimeMessage mail, CancellationToken cancellationToken = default(CancellationToken));
  }
}
