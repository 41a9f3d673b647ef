using ProtoBuf;
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.List;

/// <summary>
/// A grade of fruit, named on trays by its GradingId.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record FruitGrade(
    [property: ProtoMember(1)] int Id,
    [property: ProtoMember(2)] string Description,
    [property: ProtoMember(3)] int Order = 0);

/// <summary>
/// A size class of fruit.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record FruitSize(
    [property: ProtoMember(1)] string Id,
    [property: ProtoMember(2)] string Description,
    [property: ProtoMember(3)] int Order = 0);

/// <summary>
/// A division of the farm's produce (e.g. strawberries), keyed by a short code.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record Division(
    [property: ProtoMember(1)] string DivisionCode,
    [property: ProtoMember(2)] string Name,
    [property: ProtoMember(3)] bool IsDefault = false,
    [property: ProtoMember(4)] bool Archived = false,
    [property: ProtoMember(5)] string? CostCentreCode = null)
{
    /// <summary>
    /// The division of a block is the division of its cultivar; null when the block or its
    /// cultivar is unknown.
    /// </summary>
    public static string? GetDivisionCode(IEnumerable<Cultivar> cultivars, Block? block)
    {
        if (block is null || cultivars is null) return null;
        return cultivars.FirstOrDefault(a => a.CultivarGuid == block.CultivarGuid)?.DivisionCode;
    }
}

public record DivisionCreatedEvent(
    Guid Id,
    string DivisionCode,
    string Name,
    bool IsDefault,
    bool Archived,
    string CostCentreCode,
    int EventStream = 5
) : IYummyEvent, IStayLocal
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<DivisionCreatedEvent>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// A farm location; Timezone is a Windows time zone id as in State.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record Location(
    [property: ProtoMember(1)] int Id,
    [property: ProtoMember(2)] string Name,
    [property: ProtoMember(3)] string? Timezone = null,
    [property: ProtoMember(4)] string? Region = null,
    [property: ProtoMember(5)] string? State = null,
    [property: ProtoMember(6)] string? OrgCode = null,
    [property: ProtoMember(7)] string? CostCentreCode = null,
    [property: ProtoMember(8)] bool Archived = false)
{
    public string LocationName => Name;

    public string DisplayName => GetDisplayName(Name, OrgCode);

    /// <summary>
    /// The name, with the organisation code in brackets when the location belongs to one.
    /// </summary>
    public static string GetDisplayName(string name, string? orgCode) =>
        string.IsNullOrWhiteSpace(orgCode) ? name : $"{name} ({orgCode})";
}

/// <summary>
/// A runner (nursery) grower that supplies plants for blocks.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record RunnerGrower(
    [property: ProtoMember(1)] Guid GrowerId,
    [property: ProtoMember(2)] int GrowerId2,
    [property: ProtoMember(3)] string Description,
    [property: ProtoMember(4)] string? Code,
    [property: ProtoMember(5)] string? Notes,
    [property: ProtoMember(6)] bool? Archived)
{
    /// <summary>The grower's Guid under the name the field editor reads it by.</summary>
    public Guid GrowerGuid => GrowerId;
}

/// <summary>
/// A grower whose fruit is packed under contract.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record ContractGrower(
    [property: ProtoMember(1)] int Id,
    [property: ProtoMember(2)] string Name,
    [property: ProtoMember(3)] bool IsPrimary = false,
    [property: ProtoMember(4)] bool Archived = false);

public interface ICultivarQuery
{
    Task<IEnumerable<Cultivar>> GetAllAsync();
}
