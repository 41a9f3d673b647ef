using System;

namespace NorraRel.Farm.Contracts;

/// <summary>
/// Request asking which farm locations are eligible for plan setup as at one
/// local date, together with the month window visible in the Blocks grid.
/// </summary>
/// <param name="AsAtDate">The app-local date used to decide eligibility.</param>
/// <param name="WindowStart">The CLIENT-LOCAL inclusive month start visible in
/// the Blocks grid window.</param>
/// <param name="WindowEnd">The CLIENT-LOCAL inclusive month end visible in the
/// Blocks grid window.</param>
public sealed record BlocksSetupRequest(DateOnly AsAtDate, DateOnly WindowStart, DateOnly WindowEnd);

/// <summary>
/// Location badge offered by the eligible Blocks setup dialog.
/// </summary>
/// <param name="LocationId">The exact farm location row id.</param>
/// <param name="Name">Display name for the segmented location selector.</param>
/// <param name="PlanningStartMonth">The location's planning start month.</param>
public sealed record BlocksSetupLocation(int LocationId, string Name, int PlanningStartMonth);

/// <summary>
/// Cultivar option offered by the Blocks setup dialog.
/// </summary>
/// <param name="CultivarId">The exact cultivar row id.</param>
/// <param name="Name">Cultivar display name.</param>
public sealed record BlocksSetupCultivar(Guid CultivarId, string Name);

/// <summary>
/// Grower option offered by the Blocks setup dialog.
/// </summary>
/// <param name="GrowerId">The exact grower row id.</param>
/// <param name="Name">Grower display name.</param>
public sealed record BlocksSetupGrower(Guid GrowerId, string Name);

/// <summary>
/// Grow cell offered by the Blocks setup dialog. <c>ExpiryDate</c> is
/// <c>null</c> for rows that are still active.
/// </summary>
/// <param name="CellId">The exact target grow cell row id.</param>
/// <param name="CellNumber">The farm-wide cell number.</param>
/// <param name="Name">The grower-supplied cell name.</param>
/// <param name="EffectiveDate">The cell start date.</param>
/// <param name="ExpiryDate">Nullable end date; null means still active.</param>
/// <param name="CultivarName">Display name of the cell's current cultivar.</param>
/// <param name="LengthM">The cell's current length in metres.</param>
/// <param name="PlantCount">The cell's current integer plant count, or null
/// when no current count is available.</param>
public sealed record BlocksSetupCell(int CellId, int CellNumber, string Name, DateOnly EffectiveDate, DateOnly? ExpiryDate, string CultivarName, int LengthM, int? PlantCount);
