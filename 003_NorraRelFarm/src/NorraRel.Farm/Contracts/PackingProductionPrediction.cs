/*
 * Holds one harvest-to-packing production prediction as an immutable record of harvest and packed
 * weights, a projection, the recent packing-to-harvest rate, sample size, picking status, a
 * confidence label and a message.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorraRel.Farm.Contracts;

/// <summary>Row shape for the harvest-to-packing production prediction.</summary>
public sealed record PackingProductionPrediction(
    [property: SuppressMessage ("Maintainability", "MA0051:Method is too long", Justification = "DTO with named params.")]
    bool IsAvailable,
    DateTime WorkDate,
    decimal HarvestKgs,
    decimal ActualPackedKgs,
    decimal ProjectedPackedKgs,
    decimal RecentPackingToHarvestRate,
    int SampleDayCount,
    bool PickingIsOngoing,
    int OngoingPickerCount,
    string Confidence,
    string Message) {

    /// <summary>
    /// Only WorkDate and Message come from the caller; every quantity, rate and count is zero,
    /// PickingIsOngoing and IsAvailable are false, and Confidence is "Unavailable".
    /// </summary>
    public static PackingProductionPrediction NotAvailable(DateTime workDate, string message) {
        return new PackingProductionPrediction(false, workDate, 0m, 0m, 0m, 0m, 0, false, 0, "Unavailable", message);
    }
}
