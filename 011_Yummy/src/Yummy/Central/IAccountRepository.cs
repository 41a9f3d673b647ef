/*
 * Fetches the current user wrapped in a ResultMessage, asynchronously.
 */
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Central;

public interface IAccountRepository
{
	Task<ResultMessage<YummyUser>> GetCurrentUserAsync();
}
