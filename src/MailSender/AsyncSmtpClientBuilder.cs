using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Smtp;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// Simple metod, which is invoked when we need an SMTP client.
  /// </summary>
  /// <param name="cancellationToken">Execution cancellation token.</param>
  /// <returns>Asyncronous operation which returns an SMTP client.</returns>
  public delegate Task<SmtpClient> AsyncSmtpClientBuilder(CancellationToken cancellationToken);
}
