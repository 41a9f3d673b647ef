/*
 * Reads one user by username inside a ResultMessage, or lists all users.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Central;

public interface IUserQuery
{
	Task<ResultMessage<YummyUser>> GetAsync(string username);
	Task<IEnumerable<YummyUser>> GetAllAsync();
}
