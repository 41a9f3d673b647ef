/*
 * Immutable record of one planting entry: who planted, where, the plants per box and which box,
 * the optional ids a planting box label can carry, audit fields and an optional per-plant rate.
 * Values are stored as given, with no range checks. The "start at 1" limits on ids are not
 * enforced here; PlantingBox.MakePlantingBoxLabel is what rejects zero ids.
 */
using System;
using System.Linq;
using System.Transactions;
using Yummy.Types;

namespace Yummy.Work.Planting
{
    public class PlantingRecord
    {
        /// <summary>
        /// ratePerPlant is the only optional parameter and defaults to null; modifiedAt must still
        /// be passed, although null is allowed.
        /// </summary>
        public PlantingRecord(Guid guid, int? timesheetId, int employeeId, int fieldNumber, int? rowNumber, int plantCount, int? boxSequence,
            int? cultivarId, int? runnerGrowerId, string creator, string stationName, DateTimeOffset createdAt,
            DateTimeOffset? modifiedAt, decimal? ratePerPlant = null)
        {
            Guid = guid;
            TimesheetId = timesheetId;
            EmployeeId = employeeId;
            FieldNumber = fieldNumber;
            RowNumber = rowNumber;
            PlantCount = plantCount;
            BoxSequence = boxSequence;
            CultivarId = cultivarId;
            RunnerGrowerId = runnerGrowerId;
            Creator = creator;
            StationName = stationName;
            CreatedAt = createdAt;
            ModifiedAt = modifiedAt;
            RatePerPlant = ratePerPlant;
        }

        public Guid Guid { get; private set; }
        public int? TimesheetId { get; private set; } //might not be supplied initially.
        //might only be supplied at sync time from an 'offline input device'.
        public int EmployeeId { get; private set; }
        public int FieldNumber { get; private set; }
        public int? RowNumber { get; private set; }
        public int PlantCount { get; private set; } //plants per box
        /// <summary>
        /// Nullable here, unlike in PlantingBox, whose label builder takes an int, so a value is
        /// needed before a label can be made from this record.
        /// </summary>
        public int? BoxSequence { get; private set; } //start at 1
        public int? CultivarId { get; private set; } //optional, start at 1
        public int? RunnerGrowerId { get; private set; } //optional, start at 1
        public string Creator { get; private set; }
        public string StationName { get; private set; }
        public DateTimeOffset CreatedAt { get; private set; }
        public DateTimeOffset? ModifiedAt { get; private set; }
        /// <summary>
        /// Null when no rate was supplied.
        /// </summary>
        public decimal? RatePerPlant { get; private set; }

    }
}
