namespace Talredex.Work.Activity;

/// <summary>
/// Composite identity of a work participant within one organisation.
/// </summary>
public record WorkParticipantKey
{
    /// <summary>Organisation owning <see cref="EmployeeId"/>.</summary>
    public string OrganisationCode { get; init; } = "";

    /// <summary>Source employee identifier.</summary>
    public int EmployeeId { get; init; }
}

/// <summary>
/// A work participant: an employee run by an employer/department or operating under a contractor.
/// </summary>
public record WorkParticipantIdentity
{
    /// <summary>Composite identity — the natural key for a participant.</summary>
    public WorkParticipantKey Key { get; init; } = new();

    /// <summary>Worker identifier, when the participant has one.</summary>
    public long? WorkerId { get; init; }

    /// <summary>Home employee identifier in FarmDB, when distinct from <see cref="Key"/>.</summary>
    public int? HomeEmployeeId { get; init; }

    /// <summary>Display name.</summary>
    public string Name { get; init; } = "";

    /// <summary>Employer or department the participant is run by.</summary>
    public EmployerDisplay Employer { get; init; }

    /// <summary>Contractor the participant operates under, when applicable.</summary>
    public ContractorDisplay Contractor { get; init; }
}
