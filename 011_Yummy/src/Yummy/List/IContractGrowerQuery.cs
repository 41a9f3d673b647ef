/*
 * Lists contract growers or fetches the primary one, asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Yummy.List;

public interface IContractGrowerQuery
{
	Task<IEnumerable<ContractGrower>> GetAllAsync();
	Task<ContractGrower> GetPrimaryAsync();
}
