/*
 * Adds two private immutable records to the partial component: one holds a point count with a
 * polyline string, the other holds one employee's previous and current averages with a delta.
 */
using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Components.Picking;

public partial class PickingHistoryReportsContent : ComponentBase, IDisposable
{
    private sealed record SparklineShape(int PointCount, string Polyline);

    private sealed record SeasonComparisonRow(
        int EmployeeId,
        string EmployeeName,
        decimal PreviousAverage,
        decimal CurrentAverage,
        decimal Delta);
}
