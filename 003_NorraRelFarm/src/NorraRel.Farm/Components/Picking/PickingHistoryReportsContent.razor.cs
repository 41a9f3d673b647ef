using System;
using Microsoft.AspNetCore.Components;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Components.Picking
{
    public partial class PickingHistoryReportsContent : ComponentBase, IDisposable
    {
        private PickingHistoryCacheStatus status = new();
        /// <summary>
        /// null! only silences the nullable warning, so both chart models must be assigned before
        /// anything reads them.
        /// </summary>
        private AgrChartModel scoreSessionChart = null!;
        private AgrChartModel scoreHourlyChart = null!;
        /// <summary>
        /// Null means no employee is selected.
        /// </summary>
        private int? selectedEmployeeId;
        /// <summary>
        /// Empty until a score session is chosen.
        /// </summary>
        private string selectedScoreSessionKey = string.Empty;
        private string message = string.Empty;
        private string regressionExportDiagnostic = string.Empty;
        /// <summary>
        /// Each operation has its own busy flag, so loading, scoring and the two exports can each
        /// be tracked separately.
        /// </summary>
        private bool isLoading;
        private bool isScoreLoading;
        private bool isRegressionExporting;
        private bool isRegressionAnalysisExporting;
        private const string AllUnitDetailsKey = "__all__";
        private const string RawPickerPerformanceMode = "Raw kg/hr";
        private const string IndexedPickerPerformanceMode = "Indexed";
        private const string VsAveragePickerPerformanceMode = "Vs Average";
        private const string ZScorePickerPerformanceMode = "Z-score";
    }
}
