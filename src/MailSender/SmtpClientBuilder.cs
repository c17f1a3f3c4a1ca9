using MailKit.Net.Smtp;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// /// Simple metod, which is invoked when we need an SMTP client. 
  /// </summary>
  /// <returns>SMTP client.</returns>
  public delegate SmtpClient SmtpClientBuilder();
}
