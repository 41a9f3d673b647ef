/*
 * Carries a Block's stored columns and its rows as BlockRowDto, and converts both ways with Block.
 * ToReal and FromReal copy the scalar fields through the constructor and then map each row through
 * the row type's own conversion. Both treat a null row collection as empty.
 */
namespace Yummy.Agronomy
{
    /// <summary>
    /// The stored shape of a Block (the local Block table): its columns, and its rows joined back
    /// by the block datastore.
    /// </summary>
    public class BlockDto
    {
        /// <summary>
        /// Rows starts as an empty list until SetRows replaces it.
        /// </summary>
        public BlockDto(int blockId, int fieldNumber, string name, DateTime effectiveDate, DateTime? expiryDate, int locationId,
            Guid cultivarGuid, int? plantCount, DateTime? plantedAt, Guid? growerId, decimal? area)
        {
            BlockId = blockId;
            FieldNumber = fieldNumber;
            Name = name;
            EffectiveDate = effectiveDate;
            ExpiryDate = expiryDate;
            LocationId = locationId;
            CultivarGuid = cultivarGuid;
            PlantCount = plantCount;
            PlantedAt = plantedAt;
            GrowerId = growerId;
            Area = area;
            Rows = new List<BlockRowDto>();
        }

        public int BlockId { get; private set; }
        public int FieldNumber { get; private set; }
        public string Name { get; private set; }
        public DateTime EffectiveDate { get; private set; }
        public DateTime? ExpiryDate { get; private set; }
        public int LocationId { get; private set; }
        public Guid CultivarGuid { get; private set; }
        public int? PlantCount { get; private set; }
        public DateTime? PlantedAt { get; private set; }
        public Guid? GrowerId { get; private set; }
        public decimal? Area { get; private set; }
        public IEnumerable<BlockRowDto> Rows { get; private set; }

        /// <summary>
        /// The rows are copied into a new list, so later changes to the passed sequence do not
        /// show; null gives an empty list.
        /// </summary>
        public void SetRows(IEnumerable<BlockRowDto> rows) => Rows = rows?.ToList() ?? new List<BlockRowDto>();

        public Block ToReal()
        {
            // Block's optional locationName is not passed, so the Block returned here has a null
            // LocationName.
            var block = new Block(BlockId, FieldNumber, Name, EffectiveDate, ExpiryDate, LocationId, CultivarGuid, PlantCount, PlantedAt, GrowerId, Area);
            // The Select is lazy, but Block.SetRows copies it with ToList, so each row is
            // converted exactly once here.
            block.SetRows((Rows ?? new List<BlockRowDto>()).Select(a => a.ToReal()));
            return block;
        }

        public static BlockDto FromReal(Block block)
        {
            var dto = new BlockDto(block.BlockId, block.FieldNumber, block.Name, block.EffectiveDate, block.ExpiryDate, block.LocationId,
                block.CultivarGuid, block.PlantCount, block.PlantedAt, block.GrowerId, block.Area);
            // Block.Rows has already been listed by Block.SetRows, and this SetRows copies the
            // converted rows into a new list.
            dto.SetRows((block.Rows ?? new List<BlockRow>()).Select(BlockRowDto.FromReal));
            return dto;
        }
    }
}
