namespace ZensaRix.People;

/// <summary>
/// How ID cards are laid out on the printer's media. HardPortrait and FoldableA4 are the two the
/// print screens offer (stored by name in the user config).
/// </summary>
public enum IdCardLayout
{
    HardPortrait = 0,
    FoldableA4 = 1,
    A4Grid = 2,
    CardCr80 = 3,
}

/// <summary>
/// The card design printed: each names the card control that draws it.
/// </summary>
public enum IdCardStyle
{
    HardPortrait,
    HardPassport,
    SquareFold,
    PortraitFold,
    Landscape,
    LandscapeFold,
}

/// <summary>
/// What a card's barcode carries: the farm's own employee id, or the worker's universal id.
/// </summary>
public enum IdCardEncoding
{
    EmployeeId,
    WorkerId,
}

public enum IdCardPrintReadiness
{
    Allowed,
    Blocked,
}

/// <summary>
/// How a Fast IDs row is placed on a host farm: linked to the host's employee, given an
/// employment with the host's matching employee, or added there as a new employee.
/// </summary>
public enum FastIdsHostPlacementAction
{
    AddToHost,
    AddEmployment,
    AddAsNewEmployee,
}
