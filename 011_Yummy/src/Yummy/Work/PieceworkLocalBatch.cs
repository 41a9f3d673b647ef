/*
 * Holds one locally stored piece-work batch: its times, rate, lunch time, unit, activity,
 * location, finalised flag and record type, together with its records. Every property has a
 * private setter. The constructor fixes all values except Records, which starts empty and can only
 * be replaced as a whole through SetRecords. Callers therefore construct the batch first and
 * attach records afterwards.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Work
{
    public class PieceworkLocalBatch
    {

        public Guid BatchId { get; private set; }
        public String Description { get; private set; }
        public DateTimeOffset StartTime { get; private set; }
        public DateTimeOffset EndTime { get; private set; }

        public Decimal LunchTime { get; private set; }
        public Decimal Rate { get; private set; }
        public DateTime WorkDate { get; private set; }
        public DateTimeOffset CreatedAt { get; private set; }
        public DateTimeOffset LastEdited { get; private set; }
        public String Unit { get; private set; }
        public Int32 ActivityId { get; private set; }
        public Boolean IsFinalised { get; private set; }
        public PieceworkRecordType PieceworkRecordType { get; private set; }
        public Int32 LocationId { get; private set; }
        /// <summary>
        /// Never null after construction, because it starts as an empty array and SetRecords always
        /// stores a new list.
        /// </summary>
        public IEnumerable<LocalPieceworkRecord> Records { get; private set; }

        /// <summary>
        /// No checks are made here, so EndTime may come before StartTime and the strings may be
        /// null or empty.
        /// </summary>
        public PieceworkLocalBatch(Guid batchId, String description, Decimal rate, Decimal lunchTime, DateTime workDate, DateTimeOffset createdAt, DateTimeOffset lastEdited, DateTimeOffset startTime, DateTimeOffset endTime, String unit, Int32 activityId, Boolean isFinalised, PieceworkRecordType pieceworkRecordType, Int32 locationId)
        {
            this.BatchId = batchId;
            this.Description = description;
            this.Rate = rate;
            this.LunchTime = lunchTime;
            this.WorkDate = workDate;
            this.CreatedAt = createdAt;
            this.LastEdited = lastEdited;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Unit = unit;
            this.ActivityId = activityId;
            this.IsFinalised = isFinalised;
            this.PieceworkRecordType = pieceworkRecordType;
            this.LocationId = locationId;
            this.Records = Array.Empty<LocalPieceworkRecord>();
        }

        public void SetRecords(IEnumerable<LocalPieceworkRecord> records)
        {
            // Copies the sequence into a new List, so later changes to the caller's collection do
            // not reach the batch. A null argument makes the List constructor throw, and Records
            // keeps its previous value.
            this.Records = new List<LocalPieceworkRecord>(records);
        }
    }
}
