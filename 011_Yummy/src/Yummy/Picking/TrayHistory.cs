/*
 * Flags possible theft when trays being scanned were already picked too recently, judged by each
 * tray definition's PossibleTheftMinutes window. The first DetectTheft works out a division code
 * from the block's cultivar and hands off to the second. The second turns each tray number into a
 * time window, scans past tray picks for one inside that window, and records who picked it, when,
 * and at which station and block. TrayHistory is the record returned for each flagged tray.
 */
using Yummy.Agronomy;
using Yummy.List;

namespace Yummy.Picking
{
    public class TrayHistory
    {
        public TrayHistory(int employeeId, DateTime weighedAt, int trayNumber, string stationName, int blockId)
        {
            EmployeeId = employeeId;
            WeighedAt = weighedAt;
            TrayNumber = trayNumber;
            StationName = stationName;
            BlockId = blockId;
        }

        public int EmployeeId { get; private set; }
        public DateTime WeighedAt { get; private set; }
        public int TrayNumber { get; private set; }
        public string StationName { get; private set; }
        public int BlockId { get; private set; }

        /// <summary>
        /// The division code stays null unless a cultivar list with entries and a block are both
        /// given. A block whose cultivar is not in the list also leaves it null, so definition
        /// lookup then prefers shared definitions.
        /// </summary>
        public static (bool isTheft, IEnumerable<TrayHistory> details) DetectTheft(
            IEnumerable<PickRecord> recordHistory,
            IEnumerable<PickTray> trayHistory,
            IEnumerable<TrayDefinition> definitions,
            IEnumerable<Cultivar>? cultivars,
            Block? block,
            IEnumerable<int> trays)
        {
            string? divisionCode = null;
            if(cultivars != null && cultivars.Count() > 0 && block != null)
            {
                divisionCode = cultivars.FirstOrDefault(a => a.CultivarGuid == block.CultivarGuid)?.DivisionCode;
            }

            return DetectTheft(recordHistory, trayHistory, definitions, divisionCode, trays);
        }

        /// <summary>
        /// Only trays whose resolved definition has PossibleTheftMinutes are checked. If none have
        /// it, the result is (false, empty) without reading the history.
        /// </summary>
        public static (bool isTheft, IEnumerable<TrayHistory> details) DetectTheft(
            IEnumerable<PickRecord> recordHistory,
            IEnumerable<PickTray> trayHistory,
            IEnumerable<TrayDefinition> definitions,
            string? divisionCode,
            IEnumerable<int> trayNumbers)
        {
            var details = new List<TrayHistory>();

            var trayChecks = new List<(int trayNumber, int minuteCheck)>();

            foreach (var trayNumber in trayNumbers)
            {
                var definition = TrayDefinition.FromTrayNumber(trayNumber, definitions, divisionCode);

                if (definition != null)
                {
                    if (definition.PossibleTheftMinutes != null)
                    {
                        trayChecks.Add((trayNumber, (int)definition.PossibleTheftMinutes));
                    }
                }
            }

            if (trayChecks.Count == 0)
            {
                return (false, details);
            }

            // Compares each past pick against the pending checks. The window is the absolute
            // difference from the current clock time, so a pick 10 minutes ago against a 30-minute
            // window matches, and so does a timestamp in the future. Results depend on when the
            // method is called.
            foreach (var tray in trayHistory)
            {
                for (var i = 0; i < trayChecks.Count; i++)
                {
                    var check = trayChecks[i];

                    if (tray.TrayNumber == check.trayNumber)
                    {
                        var diffMinites = Math.Abs((DateTimeOffset.Now - tray.PickedAt).TotalMinutes);
                        if (diffMinites < check.minuteCheck)
                        {
                            var record = recordHistory.FirstOrDefault(a => a.PickRecordGuid == tray.PickRecordGuid);

                            // A match whose pick record is missing from recordHistory adds no
                            // detail but still ends the check, so it does not make isTheft true.
                            if (record != null)
                            {
                                details.Add(new TrayHistory(tray.EmployeeId, tray.PickedAt.DateTime, check.trayNumber, record.StationName, record.BlockId));
                            }

                            // Removing the check means each tray number is reported at most once,
                            // for the first matching pick in trayHistory order. Decrementing i
                            // keeps the loop from skipping the check that moved into this index.
                            trayChecks.RemoveAt(i);
                            i--;
                        }

                    }
                }
            }

            var isTheft = details.Count > 0;
            return (isTheft, details);
        }
    }
}
