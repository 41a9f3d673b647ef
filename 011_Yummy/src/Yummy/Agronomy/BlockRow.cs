/*
 * Models one row of a block as an effective-dated record that protobuf-net serializes under fixed
 * member numbers 1 to 11. Rows are identified by BlockId, RowId and RowNumber together, and the
 * display name falls back to the row number when no name is set. CultivarName is not serialized
 * and is filled only by NameCultivar from a cultivar list. The static Find and Match helpers pass
 * row sets to YummyEffectiveDateUtil with the row's effective date, row number and expiry date as
 * selectors.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Agronomy
{
    [ProtoContract]
    public class BlockRow
    {
        /// <summary>
        /// Sets Cells to an empty list, so an instance made without the main constructor never has
        /// null Cells.
        /// </summary>
        private BlockRow()
        {
            Cells = new List<BlockCell>();
        }

        public BlockRow(int rowId, int blockId, int rowNumber, string rowName, DateTime effectiveDate, DateTime? expiryDate,
            Guid? cultivarGuid, string bay, int lengthM, int? plantCount, IEnumerable<BlockCell> cells = null)
        {
            RowId = rowId;
            BlockId = blockId;
            RowNumber = rowNumber;
            RowName = rowName;
            EffectiveDate = effectiveDate;
            ExpiryDate = expiryDate;
            CultivarGuid = cultivarGuid;
            Bay = bay;
            LengthM = lengthM;
            PlantCount = plantCount;

            // Copies the given cells into a new list, so later changes to the caller's sequence do
            // not reach this row; null gives an empty list.
            Cells = cells?.ToList() ?? new List<BlockCell>();
        }

        /// <summary>
        /// BlockRowDto gives the same members the same ProtoMember numbers, so a number changed
        /// here needs the same change there to keep the two layouts matching.
        /// </summary>
        [ProtoMember(1)]
        public int RowId { get; private set; }

        [ProtoMember(2)]
        public int BlockId { get; private set; }

        [ProtoMember(3)]
        public int RowNumber { get; private set; }

        [ProtoMember(4)]
        public string RowName { get; private set; }

        [ProtoMember(5)]
        public DateTime EffectiveDate { get; private set; }

        [ProtoMember(6)]
        public DateTime? ExpiryDate { get; private set; }

        [ProtoMember(7)]
        public Guid? CultivarGuid { get; private set; }

        [ProtoMember(8)]
        public string Bay { get; private set; }

        [ProtoMember(9)]
        public int LengthM { get; private set; }

        [ProtoMember(10)]
        public int? PlantCount { get; private set; }

        /// <summary>
        /// Not serialized, so it is null after construction or deserialization until NameCultivar
        /// runs.
        /// </summary>
        [ProtoIgnore]
        public string CultivarName { get; private set; }

        [ProtoIgnore]
        public string DisplayName => GetDisplayName(RowName, RowNumber);

        [ProtoMember(11)]
        public IEnumerable<BlockCell> Cells { get; private set; }

        /// <summary>
        /// Takes the first cultivar whose CultivarGuid equals this row's; with no match, including
        /// an empty list, the name becomes "unknown".
        /// </summary>
        public void NameCultivar(IEnumerable<Cultivar> cults)
        {
            var cult = cults.FirstOrDefault(a => a.CultivarGuid == CultivarGuid);

            CultivarName = cult is null ? "unknown" : cult.Description;
        }

        /// <summary>
        ///     primary key is BlockId and RowId and RowNumber
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so an instance of a derived type never equals
            // a BlockRow.
            if (obj == null || GetType() != obj.GetType())
                return false;

            var blockRow = (BlockRow)obj;
            // Compares only the three key members; name, dates and cells are ignored, so two rows
            // with the same key are equal even if their other data differs.
            return BlockId == blockRow.BlockId
                && RowId == blockRow.RowId
                && RowNumber == blockRow.RowNumber;
        }

        public override int GetHashCode()
        {
            // Mixes BlockId, RowId and RowNumber in that order, the same members Equals compares,
            // so equal rows get equal hashes.
            return (((unchecked(-2078628104 * -1521134295) + BlockId.GetHashCode()) * -1521134295) + RowId.GetHashCode()) * -1521134295 + RowNumber.GetHashCode();
        }

        public static string GetDisplayName(string name, int rowNumber) => string.IsNullOrEmpty(name) ? $"Row {rowNumber}" : name;

        /// <summary>
        /// Finds the first row with the given RowId and formats it the same way as DisplayName.
        /// Returns null when no row matches, unlike the Field overload, which falls back to a
        /// generated name. Example: an empty RowName with RowNumber 3 gives "Row 3".
        /// </summary>
        public static string GetDisplayName(int rowId, IEnumerable<BlockRow> rows)
        {
            var blockRow = rows.Where(a => a.RowId == rowId).FirstOrDefault();

            return blockRow == null ? null : GetDisplayName(blockRow.RowName, blockRow.RowNumber);
        }

        /// <summary>
        /// Like the three helpers after it, this passes RowNumber rather than RowId as the middle
        /// selector, between EffectiveDate and ExpiryDate, so the utility sees rows by their
        /// number.
        /// </summary>
        public static IEnumerable<(BlockRow row, DateTime? ExpiryDate)> MatchExpiry(IEnumerable<BlockRow> blockRows)
            => YummyEffectiveDateUtil.MatchExpiryDates(blockRows,
                                   a => a.EffectiveDate,
                                   a => a.RowNumber,
                                   a => a.ExpiryDate);

        public static IEnumerable<BlockRow> FindActiveOnDate(IEnumerable<BlockRow> blockRows, DateTime asOfDate)
            => YummyEffectiveDateUtil.FindItemsEffectiveOnDate(blockRows,
                                                           asOfDate,
                                                            a => a.EffectiveDate,
                                                            a => a.RowNumber,
                                                            a => a.ExpiryDate);

        public static IEnumerable<BlockRow> FindActiveDuringPeriod(IEnumerable<BlockRow> blockRows,
                                                               DateTime periodStart, DateTime periodEnd)
            => YummyEffectiveDateUtil.FindItemsActiveDuringPeriod(blockRows,
                                                              periodStart, periodEnd,
                                                              a => a.EffectiveDate,
                                                              a => a.RowNumber,
                                                              a => a.ExpiryDate);
        public static IEnumerable<BlockRow> FindActiveSince(IEnumerable<BlockRow> blockRows, DateTime since)
            => YummyEffectiveDateUtil.FindItemsActiveSince(blockRows, since,
                                                       a => a.EffectiveDate,
                                                       a => a.RowNumber,
                                                       a => a.ExpiryDate);
    }
}
