/*
 * Possible outcomes of a web API call, with Unknown first.
 */
namespace Yummy.Client
{
	public enum ApiStatusCode
	{
		Unknown,
		Good,
		NetworkError,
		ServerError,
		Unauthorised,
		Timeout,
		BadTime,
		NotConnected
	}
}
