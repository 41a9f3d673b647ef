using ProtoBuf;

namespace Yummy.List;

/// <summary>
/// A packed unit type: an inner container (e.g. a punnet) of a given weight in grams, packed so
/// many to an outer container (e.g. a tray), within one division.
/// </summary>
[ProtoContract]
public record PunnetType
{
    public PunnetType(int punnetTypeId, string description, string payslipDesc, int weight, int defaultTrayCount, bool isSeconds, int displayOrder, decimal? defaultPayRate = null, string freshOuterUnitCode = null, string freshInnerUnitCode = null, bool? archived = null, string innerContainerName = null, string outerContainerName = null, string divisionCode = null)
    {
        PunnetTypeId = punnetTypeId;
        Description = description;
        PayslipDesc = payslipDesc;
        Weight = weight;
        DefaultTrayCount = defaultTrayCount;
        IsSeconds = isSeconds;
        DisplayOrder = displayOrder;
        DefaultPayRate = defaultPayRate;
        FreshOuterUnitCode = freshOuterUnitCode;
        FreshInnerUnitCode = freshInnerUnitCode;
        Archived = archived;
        InnerContainerName = innerContainerName;
        OuterContainerName = outerContainerName;
        DivisionCode = divisionCode;
    }

    /// <summary>
    /// For protobuf-net, which sets the members after construction.
    /// </summary>
    private PunnetType()
    {
    }

    [ProtoMember(1)] public int PunnetTypeId { get; init; }
    [ProtoMember(2)] public string Description { get; init; }
    [ProtoMember(3)] public string PayslipDesc { get; init; }
    [ProtoMember(4)] public int Weight { get; init; }
    [ProtoMember(5)] public int DefaultTrayCount { get; init; }
    [ProtoMember(6)] public bool IsSeconds { get; init; }
    [ProtoMember(7)] public int DisplayOrder { get; init; }
    [ProtoMember(8)] public decimal? DefaultPayRate { get; init; }
    [ProtoMember(9)] public string FreshOuterUnitCode { get; init; }
    [ProtoMember(10)] public string FreshInnerUnitCode { get; init; }
    [ProtoMember(11)] public bool? Archived { get; init; }
    [ProtoMember(12)] public string InnerContainerName { get; init; }
    [ProtoMember(13)] public string OuterContainerName { get; init; }
    [ProtoMember(14)] public string DivisionCode { get; init; }

    /// <summary>
    /// The name with its first letter in upper case: "trays" gives "Trays"; null or blank is left as it is.
    /// </summary>
    public static string Capitalise(string name)
        => string.IsNullOrWhiteSpace(name) ? name : char.ToUpperInvariant(name[0]) + name[1..];

    /// <summary>
    /// English plural of a container or unit name: "Tray" gives "Trays", "Box" gives "Boxes",
    /// "Berry" gives "Berries"; a name already ending in s is left as it is.
    /// </summary>
    public static string Pluralise(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) return name;
        var trimmed = name.TrimEnd();
        var lower = trimmed.ToLowerInvariant();
        if (lower.EndsWith("s")) return trimmed;
        if (lower.EndsWith("x") || lower.EndsWith("ch") || lower.EndsWith("sh") || lower.EndsWith("z")) return trimmed + "es";
        if (lower.Length > 1 && lower.EndsWith("y") && "aeiou".IndexOf(lower[^2]) < 0) return trimmed[..^1] + "ies";
        return trimmed + "s";
    }
}
