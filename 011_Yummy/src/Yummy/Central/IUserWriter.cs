/*
 * Creates a user from a username alone, asynchronously, returning no result.
 */
using System.Threading.Tasks;

namespace Yummy.Central;

public interface IUserWriter
{
	Task Create(string username);
}
