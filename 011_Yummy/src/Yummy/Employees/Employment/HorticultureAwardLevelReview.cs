/*
 * Flags an employee who has stayed at Level 1 for more than three months as of a given date, and
 * returns a reason for the review.
 */
namespace Yummy.Employees.Employment;

public sealed record HorticultureAwardLevelReview(bool RequiresReview, string? Reason);

public static class HorticultureAwardLevelReviewPolicy
{
    public static HorticultureAwardLevelReview Assess(
        string? classificationLevel,
        DateTime? levelOneStartDate,
        DateTime asOfDate)
    {
        var isLevelOne = string.Equals(classificationLevel?.Trim(), "Level 1", StringComparison.OrdinalIgnoreCase);
        // The classification is trimmed and matched case-insensitively, and only calendar dates
        // are compared. A start exactly three months before asOfDate still gives no review; the
        // review starts the day after. A missing start date also gives no review.
        if (!isLevelOne || levelOneStartDate is null || levelOneStartDate.Value.Date.AddMonths(3) >= asOfDate.Date)
            return new HorticultureAwardLevelReview(false, null);

        var since = levelOneStartDate.Value;
        return new HorticultureAwardLevelReview(
            true,
            $"Level 1 since {since:d MMM yyyy}; review progression under the Horticulture Award.");
    }
}
