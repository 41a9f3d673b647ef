/*
 * Fetches picker score rankings for the selected organisation and date range, and skips the fetch
 * when the stored snapshot already covers that range. After a fetch it picks the employee to show,
 * rebuilds the filtered rows and prepares the selected data. On failure it shows the exception
 * message and resets score state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Components.Picking
{
    public partial class PickingHistoryReportsContent : ComponentBase, IDisposable
    {
        private async Task LoadScoreAsync()
        {
            if (OrganisationSelection.Current is null)
            {
                return;
            }

            // A snapshot with no rankings counts as not loaded, so an empty result is fetched
            // again even for the same range.
            if (scoreRangeKey == selectedRangeKey && scoreSnapshot.Rankings.Count > 0)
            {
                return;
            }

            isScoreLoading = true;
            try
            {
                var filter = new PickingHistoryReportFilter(
                    SelectedRange.StartDate,
                    SelectedRange.EndDate,
                    Array.Empty<int>());
                scoreSnapshot = await HistoryCache.GetPickerScoresAsync(OrganisationSelection.Current, filter);
                // The key is only recorded after a fetch succeeds, so a failed load is retried on
                // the next call.
                scoreRangeKey = selectedRangeKey;
                // Keeps the current employee if they are still ranked, otherwise takes the first
                // ranking, and gives null when the rankings are empty.
                selectedEmployeeId = scoreSnapshot.Rankings.FirstOrDefault(row => row.EmployeeId == selectedEmployeeId)?.EmployeeId
                    ?? scoreSnapshot.Rankings.FirstOrDefault()?.EmployeeId;
                filteredScoreRows = FilterPickerScoreRows();
                PrepareSelectedScoreData(true);
            }
            catch (Exception ex)
            {
                message = ex.Message;
                ResetScoreState();
            }
            finally
            {
                isScoreLoading = false;
            }
        }
    }
}
