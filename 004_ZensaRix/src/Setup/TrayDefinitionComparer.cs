/*
 * Sorts tray definition editors for a list view by division name, ignoring case under the current
 * culture, then by range start. Null or non-editor entries and missing division names sort first.
 */
using System.Collections;

namespace ZensaRix.Setup
{
    public sealed class TrayDefinitionComparer : IComparer
    {
        public int Compare(object? x, object? y)
        {
            var first = x as TrayDefinitionEditViewModel;
            var second = y as TrayDefinitionEditViewModel;
            if (first is null || second is null)
                return ReferenceEquals(first, second) ? 0 : (first is null ? -1 : 1);

            var division = string.Compare(first.Division?.Name, second.Division?.Name, StringComparison.CurrentCultureIgnoreCase);
            return division == 0 ? first.RangeStart.CompareTo(second.RangeStart) : division;
        }
    }
}
