using System.Threading.Tasks;

namespace Telvovo.Central;

/// <summary>
/// Creates a user from a username.
/// </summary>
public interface IUserWriter
{
	Task Create(string username);
}
