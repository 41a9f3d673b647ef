/*
 * Holds performance workers grouped by division, location and activity with no date or time
 * attached.
 */
using System.Collections.Generic;

namespace Yummy.Performance
{
    public record TimelessHighLevelSession(
        string DivisionCode,
        string DivisionName,
        int LocationId,
        string LocationName,
        int ActivityId,
        string ActivityName,
        IEnumerable<IPerfWorker> PerfWorkers);

}
