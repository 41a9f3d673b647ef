/*
 * Carries only a message; token refresh throws it on connectivity failures.
 */
using Talredex.Client.Auth;
using Talredex.Security;

namespace Talredex.Client.Login;

public sealed class TalredexSessionRestoreException : Exception
{
	public TalredexSessionRestoreException(string message) : base(message)
	{
	}
}
