namespace NorraRel.Farm.Contracts;

/// <summary>
/// How a group's badge count is taken: not at all, with the definition's default parameters, or
/// with no parameters.
/// </summary>
public enum PeopleGroupBadgePolicy
{
    None,
    DefaultParameters,
    Fixed
}

/// <summary>
/// Whether the page lists the group's records itself or the group's component manages them.
/// </summary>
public enum PeopleGroupRecordPolicy
{
    Automatic,
    ComponentManaged
}
