using MimeKit;

namespace Daltatra.Caravan.Common.MailSender
{
  /// <summary>
  /// Describes a mail sender. All operations performed by this component are synchronized.
  /// </summary>
  public interface IMailSender : IEssentialMailSender
  {
    /// <summary>
    /// Sends the given MIME message.
    /// </summary>
    /// <param name="mail">MIME message to be sent.</param>
    void SendMail(MimeMessage mail);
  }
}
