namespace Yummy.Performance;

/// <summary>
/// A packing session of one contractor: a work session whose units are punnets packed, counted in
/// kgs (pay variant 0), trays (1) and punnets (2). WorkSessionVM reads its totals beside those of
/// picking sessions.
/// </summary>
public class PackSession(
    int? sessionId,
    string? sessionTitle,
    DateTime workDate,
    string? divisionCode,
    string? divisionName,
    int locationId,
    string? locationName,
    int activityId,
    string? activityName,
    int? contractorId,
    string? contractorName,
    WorkSessionUnit[] unitStats,
    int workerCount,
    DateTimeOffset startTime,
    DateTimeOffset? finishTime,
    bool isOngoing,
    string? payCalculator,
    WorkSourceTable table,
    DateTimeOffset? declaredFinishTime = default,
    DateTimeOffset? declaredStartTime = default)
    : WorkSession(sessionId, sessionTitle, workDate, divisionCode, divisionName, locationId, locationName, activityId,
        activityName, contractorId, contractorName, unitStats, workerCount, startTime, finishTime, isOngoing, payCalculator,
        table, declaredFinishTime, declaredStartTime)
{
    public decimal KgsPacked => Quantity(0);
    public decimal OuterCount => Quantity(1);
    public decimal InnerCount => Quantity(2);

    /// <summary>
    /// The tray and punnet names of the units that held the most kgs.
    /// </summary>
    public string? HeaviestOuterName => HeaviestVariantName(1);
    public string? HeaviestInnerName => HeaviestVariantName(2);

    private decimal Quantity(int payById) => UnitStats.Sum(u => u.PayVariants.Where(v => v.PayById == payById).Sum(v => v.Quantity));

    private string? HeaviestVariantName(int payById) => UnitStats
        .GroupBy(u => u.PayVariants.FirstOrDefault(v => v.PayById == payById)?.Name)
        .OrderByDescending(g => g.Sum(u => u.PayVariants.Where(v => v.PayById == 0).Sum(v => v.Quantity)))
        .FirstOrDefault()?.Key;
}
