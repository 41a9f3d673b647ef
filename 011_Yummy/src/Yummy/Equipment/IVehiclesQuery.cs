/*
 * Lists all vehicles, or just trucks or just tractors, asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Yummy.Equipment;

public interface IVehiclesQuery
{
	Task<IEnumerable<Vehicle>> GetAllAsync();
	Task<IEnumerable<Vehicle>> GetTrucks();
	Task<IEnumerable<Vehicle>> GetTractors();
}
