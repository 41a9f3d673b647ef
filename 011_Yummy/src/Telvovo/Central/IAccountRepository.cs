using System.Threading.Tasks;
using Telvovo.Types;

namespace Telvovo.Central;

/// <summary>
/// Returns the user who is signed in now.
/// </summary>
public interface IAccountRepository
{
	Task<ResultMessage<TelvovoUser>> GetCurrentUserAsync();
}
