namespace Yummy.Picking;

/// <summary>
/// Which quantity of a picked unit it is paid by, as stored in a unit's PayBy.
/// </summary>
public enum PayByIndex
{
    KgsPicked = 0,
    FullContainers = 1,
    Items = 2,
}
