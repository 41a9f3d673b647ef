/*
 * Carries crash details and error text as an IMessage, and each instance gets a new random
 * MessageGuid when it is built.
 */
namespace Talredex;

public class CrashMessage : IMessage
{
    public Guid MessageGuid { get; private set; }
    public string? MessageDetails { get; private set; }
    public string? ErrorMessage { get; private set; }
    public CrashMessage(string? messageDetails, string? errorMessage)
    {
        MessageGuid = Guid.NewGuid();
        MessageDetails = messageDetails;
        ErrorMessage = errorMessage;
    }
}
