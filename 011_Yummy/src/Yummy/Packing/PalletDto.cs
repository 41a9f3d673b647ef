/*
 * Carries pallet data in a flat, settable form and converts it to and from the event-driven
 * Pallet. FromPallet and Update copy a Pallet's state into a DTO, and ToPallet rebuilds a Pallet
 * from one. CreateOnShedFloor starts a new DTO from individual packing trays, which GroupTrays
 * merges into pallet trays. Tray conversion in both directions goes through PalletTrayDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing;

public class PalletDto
{
    public int? CentralNumber { get; set; }
    /// <summary>
    /// Holds the pallet's GrowerPalletId, not its central number.
    /// </summary>
    public int? PalletId { get; set; }
    public Guid PalletGuid { get; set; }
    public DateTimeOffset PackedAt { get; set; }
    public DateTimeOffset? ModifiedAt { get; set; }
    public string? StationName { get; set; }
    public string? Creator { get; set; }
    public int? SaleId { get; set; }
    public Guid? SaleGuid { get; set; }
    public int? GrowerId { get; set; }
    public DateTime? EstimatedDeliveryDate { get; set; }
    public DateTimeOffset? DateShipped { get; set; }
    public DateTimeOffset? DateReceived { get; set; }
    public DateTimeOffset? DateContentsConfirmed { get; set; }
    public string? Notes { get; set; }
    public List<PalletTrayDto> Trays { get; set; }
    public bool IsFake { get; set; }
    public int? LineNumber { get; set; }
    public int? CustomerId { get; set; }
    public int? PalletTypeId { get; set; }

    /// <summary>
    /// Overwrites this DTO in place from a pallet. When the pallet has a grower pallet id, this
    /// DTO's PalletId must already be set and equal to it; otherwise an exception is thrown before
    /// anything is copied.
    /// </summary>
    public void Update(Pallet p, PunnetType[] ptypes, int? growerId)
    {
        if((p.GrowerPalletId) != null)
        {
            if(p.GrowerPalletId.Value != PalletId!.Value)
            {
                throw new Exception("Pallet Id problem");
            }
        }

        CentralNumber = p.CentralNumber;

        PalletId = p.GrowerPalletId;
        PalletGuid = p.PalletGuid;
        PackedAt = p.PackedAt;
        StationName = p.StationName;
        SaleId = p.SaleId;
        // The grower id comes from the caller, because a Pallet holds only a grower code.
        GrowerId = growerId;
        EstimatedDeliveryDate = p.EstimatedDeliveryDate;
        DateShipped = p.DateShipped;
        DateReceived = p.DateReceived;
        DateContentsConfirmed = p.DateContentsConfirmed;
        Notes = p.Notes;
        Trays = p.Trays.Select(a => PalletTrayDto.FromPalletTray(a, p, ptypes, growerId)).ToList();
    }

    /// <summary>
    /// Merges packing trays that share punnet type, grading and cultivar into one pallet tray whose
    /// TrayCount is the group size. For example, three trays of punnet 2, grade 1, cultivar 7 and
    /// two of punnet 2, grade 1, cultivar 8 give two trays, counted 3 and 2. Each tray gets a fresh
    /// Guid, so repeated calls never reuse ids. First throws if a grading or punnet type id is
    /// missing from the lists. Empty input gives an empty list.
    /// </summary>
    public static List<PalletTrayDto> GroupTrays(PackingTrayDto[] packingTrays, 
        Guid palletGuid, 
        List<FruitGrade> grades, 
        List<PunnetType> punnets)
    {
        return packingTrays.GroupBy(t => new
        {
            t.PunnetTypeId,
            t.GradingId,
            t.CultivarId,
        }).Select(g => new PalletTrayDto
        {
            Guid = Guid.NewGuid(),
            PalletGuid = palletGuid,
            CultivarId = g.Key.CultivarId,
            Grade = grades.First(a => a.Id == g.Key.GradingId).Description,
            PunnetTypeId = g.Key.PunnetTypeId,
            TrayCount = g.Count(),
            PunnetCount = punnets.First(a => a.PunnetTypeId == g.Key.PunnetTypeId).DefaultTrayCount
        }).ToList();
    }

    /// <summary>
    /// A new pallet is stamped with the current local time and has no central number, sale or
    /// delivery date yet; ToPallet later falls back to the packing date for delivery.
    /// </summary>
    public static PalletDto CreateOnShedFloor(Guid guid,
        string stationName,
        PackingTrayDto[] packingTrays,
        List<FruitGrade> fruitGrades,
        List<PunnetType> punnetTypes)
    {
        return new PalletDto()
        {
            PalletGuid = guid,
            Trays = GroupTrays(packingTrays, guid, fruitGrades, punnetTypes),
            PackedAt = DateTimeOffset.Now,
            StationName = stationName,
            IsFake = false
        };
    }

    /// <summary>
    /// Trays must be non-null. Trays that ToPalletTray returns as null are dropped.
    /// </summary>
    public static Pallet ToPallet(PalletDto dto)
    {
        var pts = dto.Trays.Select(a => PalletTrayDto.ToPalletTray(a)).ToArray();
      
        // The grower code is passed as null. A missing estimated delivery date becomes the date
        // part of PackedAt.
        return new Pallet(
            dto.CentralNumber,
            dto.PalletId,
            dto.PalletGuid,
            dto.PackedAt,
            dto.StationName,
            dto.Creator,
            dto.SaleId,
            dto.SaleGuid,
            null, // grower code must be supplied from caller context for now
            dto.EstimatedDeliveryDate == null ? dto.PackedAt.Date : dto.EstimatedDeliveryDate.Value,
            dto.DateShipped,
            dto.DateReceived,
            dto.DateContentsConfirmed,
            dto.Notes,
            pts.Where(a => a != null).ToArray(),
            dto.PalletTypeId);

    }

    /// <summary>
    /// Requires a pallet and at least one punnet type. Unlike Update, this also copies Creator,
    /// SaleGuid and PalletTypeId and performs no pallet id check.
    /// </summary>
    public static PalletDto FromPallet(Pallet p, PunnetType[] ptypes, int? growerId)
    {
        ArgumentNullException.ThrowIfNull(p);

        ArgumentNullException.ThrowIfNull(ptypes);

        if(ptypes.Length == 0)
        {
            throw new ArgumentException("punnet types is empty");
        }

        return new PalletDto
        {
            CentralNumber = p.CentralNumber,
            PalletId = p.GrowerPalletId,
            PalletGuid = p.PalletGuid,
            PackedAt = p.PackedAt,
            StationName = p.StationName,
            Creator = p.Creator,
            SaleId = p.SaleId,
            SaleGuid = p.SaleGuid,
            GrowerId = growerId,
            EstimatedDeliveryDate = p.EstimatedDeliveryDate,
            DateShipped = p.DateShipped,
            DateReceived = p.DateReceived,
            DateContentsConfirmed = p.DateContentsConfirmed,
            Notes = p.Notes,
            Trays = p.Trays.Select(a => PalletTrayDto.FromPalletTray(a, p, ptypes, growerId)).ToList(),
            PalletTypeId = p.PalletTypeId
        };
    }
}
