/*
 * Lists all customers, asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Yummy.List;

public interface ICustomerQuery
{
	Task<IEnumerable<Customer>> GetAllAsync();
}
