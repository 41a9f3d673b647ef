using ProtoBuf;

namespace Yummy.List;

/// <summary>
/// A crop variety; blocks name it by CultivarGuid, and its DivisionCode decides the division of
/// what is picked from them.
/// </summary>
[ProtoContract]
public record Cultivar
{
    public Cultivar(Guid cultivarGuid, int cultivarId, string name, string description, string code, string divisionCode, bool archived)
    {
        CultivarGuid = cultivarGuid;
        CultivarId = cultivarId;
        Name = name;
        Description = description;
        Code = code;
        DivisionCode = divisionCode;
        Archived = archived;
    }

    /// <summary>
    /// For protobuf-net, which sets the members after construction.
    /// </summary>
    private Cultivar()
    {
    }

    [ProtoMember(1)] public Guid CultivarGuid { get; init; }
    [ProtoMember(2)] public int CultivarId { get; init; }
    [ProtoMember(3)] public string Name { get; init; }
    [ProtoMember(4)] public string Description { get; init; }
    [ProtoMember(5)] public string Code { get; init; }
    [ProtoMember(6)] public string DivisionCode { get; init; }
    [ProtoMember(7)] public bool? Archived { get; init; }
}
