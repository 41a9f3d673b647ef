namespace Yummy.Work;

/// <summary>
/// The system codes an activity (or a warning type) can carry, for the activities the system
/// itself relies on: picking, packing and clocking off.
/// </summary>
public static class ActivitySystemCodes
{
    public const string Picking = "PICKING";
    public const string Packing = "PACKING";
    public const string ClockOff = "CLOCKOFF";

    public static IEnumerable<string> GetAll() => [Picking, Packing, ClockOff];
}
