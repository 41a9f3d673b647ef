/*
 * Mirrors BlockRow as a protobuf-net contract with the same member numbers, without the cultivar
 * name and display name, and converts in both directions. FromReal builds the DTO from a row and
 * copies its cells through SetCells. ToReal builds a new BlockRow, whose CultivarName stays unset
 * until NameCultivar is called on it.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Agronomy
{
    [ProtoContract]
    public class BlockRowDto
    {
        private BlockRowDto()
        {
            // Starts Cells as an empty list, so a DTO built without the main constructor has
            // non-null Cells.
            Cells = new List<BlockCell>();
        }

        /// <summary>
        /// Cells are not taken here; callers set them afterwards with SetCells, as FromReal does.
        /// </summary>
        public BlockRowDto(int rowId, int blockId, int rowNumber, string rowName, DateTime effectiveDate, DateTime? expiryDate,
            Guid? cultivarGuid, string bay, int lengthM, int? plantCount)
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
        }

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

        [ProtoMember(11)]
        public IEnumerable<BlockCell> Cells { get; private set; }

        public void SetCells(IEnumerable<BlockCell> cells)
        {
            // Copies the cells into a new list, so the DTO does not share the caller's collection;
            // null gives an empty list.
            Cells = cells?.ToList() ?? new List<BlockCell>();
        }

        /// <summary>
        /// Falls back to an empty list if Cells is null, and the BlockRow constructor then copies
        /// the cells again.
        /// </summary>
        public BlockRow ToReal() => new(RowId, BlockId, RowNumber, RowName, EffectiveDate, ExpiryDate,
                                      CultivarGuid, Bay, LengthM, PlantCount, Cells ?? new List<BlockCell>());

        public static BlockRowDto FromReal(BlockRow row)
        {
            var dto = new BlockRowDto(row.RowId, row.BlockId, row.RowNumber, row.RowName, row.EffectiveDate, row.ExpiryDate,
                                      row.CultivarGuid, row.Bay, row.LengthM, row.PlantCount);
            dto.SetCells(row.Cells);
            return dto;
        }
    }
}
