/*
 * A flat record for one piece-work entry, plus a converter that turns a PieceworkBatch into one
 * DTO per record. Batch-level fields are copied into every DTO it produces.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Work
{
    public record PieceRecordDto(
        Int32 RecordId,
        Guid RecordGuid,
        Guid? SessionGuid,
        DateTimeOffset RecordedAt,
        Int32 EmployeeId,
        Int32 ActivityId,
        Int32 LocationId,
        String StationName,
        String UnitName,
        String? UnitMeasure,
        Decimal Quantity,
        Int32? BlockId,
        Int32? RowId,
        Int32? CellId,
        DateTimeOffset? ModifiedAt,
        Int32? PayslipId
    )
    {
        /// <summary>
        /// Builds and returns a fully filled list, so a batch with no records gives an empty list.
        /// </summary>
        public static IEnumerable<PieceRecordDto> FromOldBatch(PieceworkBatch batch)
        {
            var result = new List<PieceRecordDto>();
            foreach (CustomPieceworkRecord record in batch.Records)
            {
                // RecordId is set to -1 and RecordGuid is freshly generated, so converting the
                // same batch twice gives different guids. The batch's BatchId fills SessionGuid, a
                // missing LocationId falls back to 1, and UnitMeasure and the block, row and cell
                // ids stay null. Employee, quantity, ModifiedAt and PayslipId come from each
                // record.
                result.Add(new PieceRecordDto(
                    -1,
                    Guid.NewGuid(),
                    batch.BatchId,
                    batch.StartedAt,
                    record.EmployeeId,
                    batch.ActivityId,
                    batch.LocationId ?? 1,
                    batch.StationName,
                    batch.Unit,
                    null,
                    record.Quantity,
                    null,
                    null,
                    null,
                    record.ModifiedAt,
                    record.PayslipId));
            }
            return result;
        }
    }
}
