namespace Yummy.Packing;


public class BatchNumber
{
    /// <summary>
    /// The start of BatchNumber age.
    /// </summary>
    public static DateTime EraStart = new(2000, 01, 01);

    public const int Base = 36;

    /// <summary>
    /// Provides easy to read char digits of 0-9 then A,B,C,D... as a single character representation of base 36.
    /// </summary>
    public const string EncodingDigits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    public BatchNumber(int? id, Guid batchNumberGuid, DateTime startTime, string divisionCode, int sourceLocationId, int? contractGrowerId, int? cultivarId, int packLocationId, string displayCode, string notes, DateTimeOffset created, string stationName)
    {
        Id = id;
        BatchNumberGuid = batchNumberGuid;
        StartTime = startTime;
        DivisionCode = divisionCode;
        SourceLocationId = sourceLocationId;
        ContractGrowerId = contractGrowerId;
        CultivarId = cultivarId;
        PackLocationId = packLocationId;
        DisplayCode = displayCode;
        Notes = notes;
        Created = created;
        StationName = stationName;
    }

    public int? Id { get; private set; }
    public Guid BatchNumberGuid { get; private set; }
    public DateTime StartTime { get; private set; }
    public string DivisionCode { get; private set; }
    public int SourceLocationId { get; private set; }
    public int? ContractGrowerId { get; private set; }
    public int? CultivarId { get; private set; }
    public int PackLocationId { get; private set; }
    public string DisplayCode { get; private set; }
    public string Notes { get; private set; }
    /// <summary>
    /// When the BatchNumber was created locally.
    /// </summary>
    public DateTimeOffset Created { get; private set; }
    public string StationName { get; private set; }

    public void ChangeStartTime(DateTime startTime)
    {
        StartTime = startTime;
    }

    /// <summary>
    /// The number can only be set once, because later calls are ignored. A placeholder display code
    /// is assigned only if none exists yet.
    /// </summary>
    public void SetNumber(int batchNumber)
    {
        if (Id != null) return;
        Id = batchNumber;
        if (string.IsNullOrEmpty(DisplayCode))
        {
            DisplayCode = $"B#{batchNumber}";
        }
    }

    /// <summary>
    /// Generates the unique CODE for a batch.
    /// The code holds 2 base-36 digits for the month since EraStart, 1 for the day, the base-36 location,
    /// then either a 2 digit cultivar or the division's initial.
    /// </summary>
    public static string GiveMeTheOfficialBatchCode(DateTime date, int locationId, int? cultivarId, string? divisionCode = null)
    {
        //Need 2 chars to allow for the same colums even on leap cycles
        string timeMeasure = ConvertIntToBase36(((date.Year - EraStart.Year) * 12 + date.Month - EraStart.Month) % (Base * Base));
        // Days 1 to 31 map to the single digits 0 to U.
        char day = EncodingDigits[((date.Day - 1) % Base)];
        string packLocationStr = ConvertIntToBase36(locationId);
        // The cultivar is padded to 2 characters with a leading space, not a zero. A division
        // initial is used only when no cultivar is given.
        string cultivarIdStr = cultivarId.HasValue ? ConvertIntToBase36(cultivarId.Value).PadLeft(2) : "";
        string extraStr = !cultivarId.HasValue && !string.IsNullOrEmpty(divisionCode) ? divisionCode[0].ToString().ToUpper() : "";
        // The location code has no fixed width, so codes for different locations can differ in
        // length.
        return $"{timeMeasure,2}{day}{packLocationStr}{cultivarIdStr}{extraStr}";
    }

    /// <summary>
    /// Encodes most-significant digit first. For example, 75 becomes "23" (2×36 + 3).
    /// </summary>
    public static string ConvertIntToBase36(int value)
    {
        if (value < 0)
        {
            throw new ArgumentOutOfRangeException("value must be non-negative");
        }
        if (value == 0)
        {
            return "0";
        }
        string baseEncoded = "";
        while (value > 0)
        {
            int digit = value % Base;

            char ch = EncodingDigits[digit];

            baseEncoded = ch + baseEncoded;
            value /= Base;
        }
        return baseEncoded;
    }
}
