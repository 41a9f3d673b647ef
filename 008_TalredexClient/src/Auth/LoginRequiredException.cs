/*
 * Signals that the user must sign in again; the message defaults to an expired-session notice.
 */
namespace Talredex.Client.Auth;

public class LoginRequiredException : Exception
{
    public LoginRequiredException(string message = "Your session has expired. Please log in again.")
        : base(message)
    {
    }
}
