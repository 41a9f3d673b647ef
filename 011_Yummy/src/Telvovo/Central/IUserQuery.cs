using System.Collections.Generic;
using System.Threading.Tasks;
using Telvovo.Types;

namespace Telvovo.Central;

/// <summary>
/// Looks up users, one by username or all of them.
/// </summary>
public interface IUserQuery
{
	Task<ResultMessage<TelvovoUser>> GetAsync(string username);
	Task<IEnumerable<TelvovoUser>> GetAllAsync();
}
