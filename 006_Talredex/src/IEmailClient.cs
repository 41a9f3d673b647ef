/*
 * Declares a synchronous sender for one email message that returns no result.
 */
namespace Talredex
{
    public interface IEmailClient
    {
        void Send(EmailMessage email);
    }
}
