/*
 * Supplies the current or a refreshed access token; either may be null.
 */
namespace Yummy.Client.App
{
	public interface IYummyApiTokenProvider
	{
		Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken = default);

		Task<string?> RefreshAccessTokenAsync(CancellationToken cancellationToken = default);
	}
}
