using System;

namespace NorraRel.Farm.Components.People
{
    /// <summary>"Created on" group: new starters with their creation time, badged by whether the employee already has a Universal WorkerId or is still Local-only.</summary>
    public partial class CreatedOnGroupView : PeopleGroupViewBase
    {
        /// <summary>
        /// The stored offset is shown in the server process's local time zone with invariant month
        /// names, e.g. "05 Mar 2024 14:30"; a missing time shows a dash.
        /// </summary>
        private static string FormatCreated(DateTimeOffset? created) =>
            created is null ? "—" : created.Value.ToLocalTime().ToString("dd MMM yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
    }
}
