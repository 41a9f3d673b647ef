/*
 * Smooths per-picker kgs-per-hour series with a trailing moving average. Points are grouped by
 * employee id and name, each group is averaged in time order, and the output is sorted by name,
 * then time; a window of one or less returns the points sorted by time only.
 */
namespace NorraRel.Farm.Charts.PickingPerformance;

public static class PickingPerformanceAnalytics
{
    public static IReadOnlyList<PickerPerformancePoint> MovingAverage(IEnumerable<PickerPerformancePoint> points, int windowSize)
    {
        if (windowSize <= 1)
        {
            return points.OrderBy(point => point.RecordedAt).ToArray();
        }

        return points
            .GroupBy(point => new { point.EmployeeId, point.EmployeeName })
            .SelectMany(group => MovingAverageForPicker(group.OrderBy(point => point.RecordedAt), windowSize))
            .OrderBy(point => point.EmployeeName)
            .ThenBy(point => point.RecordedAt)
            .ToArray();
    }

    private static IEnumerable<PickerPerformancePoint> MovingAverageForPicker(
        IEnumerable<PickerPerformancePoint> points,
        int windowSize)
    {
        Queue<PickerPerformancePoint> window = new();

        foreach (PickerPerformancePoint point in points)
        {
            window.Enqueue(point);
            // The window keeps only the latest windowSize points, so with size 3 the values 10,
            // 20, 30, 40 come out as 10, 15, 20, 30.
            while (window.Count > windowSize)
            {
                window.Dequeue();
            }

            decimal average = window.Average(item => item.KgsPerHour);
            yield return point with { KgsPerHour = average };
        }
    }
}
