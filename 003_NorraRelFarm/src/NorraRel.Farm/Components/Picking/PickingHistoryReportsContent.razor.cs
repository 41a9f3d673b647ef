/*
 * Holds part of a disposable Blazor component's state: a score-loading flag and the label text for
 * a raw performance mode.
 */
using System;
using Microsoft.AspNetCore.Components;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Components.Picking
{
    public partial class PickingHistoryReportsContent : ComponentBase, IDisposable
    {
        private bool isScoreLoading;
        private const string RawPickerPerformanceMode = "Raw kg/hr";
    }
}
