/*
 * Loads a FreshMapping for a given organisation code, asynchronously.
 */
using System.Threading.Tasks;

namespace Yummy.Central;

public interface IFreshMapper
{
	Task<FreshMapping> LoadMappings(string telvovoOrgCode);
}
