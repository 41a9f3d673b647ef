/*
 * Keeps pack waste records in a local database, giving the base store the keep window and three
 * selectors: the guid key, the weigh time and the employee.
 */
using Microsoft.EntityFrameworkCore;
using Yummy.Logging;

namespace Yummy.Client.DataStore;

public class PackWasteDatastore(string dbpath, ILoggerFacade logger, TimeSpan keep) : SeriousDatastore<Yummy.Packing.Waste.PackWaste>(dbpath, logger, keep, a => a.PackWasteGuid, a => a.WeighedAt, a => a.EmployeeId)
{
}
