using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components.People
{
    /// <summary>Shared selection plumbing for every group view: selection checks and toggles delegating to the host page, and <see cref="NotifyDataChangedAsync"/> to tell the page its data changed.
    /// </summary>
    public abstract class PeopleGroupViewBase : ComponentBase
    {
        /// <summary>The filtered rows to render — the host page already applied the active filter, so a view filters to its own model type.</summary>
        [Parameter]
        public IReadOnlyList<IPeopleGroupMember> Rows { get; set; } = Array.Empty<IPeopleGroupMember>();

        /// <summary>Which rows are currently selected.</summary>
        [Parameter]
        public IReadOnlyCollection<PeopleGroupMemberKey> SelectedKeys { get; set; } = Array.Empty<PeopleGroupMemberKey>();

        /// <summary>A changed selection — the host page owns the actual selection and toggles it.</summary>
        [Parameter]
        public EventCallback<PeopleGroupMemberKey> OnToggleSelection { get; set; }

        /// <summary>Fired after a remediation save changes data the page's grid is bound to, so the page reloads rather than showing stale rows.</summary>
        [Parameter]
        public EventCallback OnDataChanged { get; set; }

        /// <summary>The batch field writer every remediation tab saves through.</summary>
        [Inject]
        protected IPeopleGroupFieldWriter FieldWriter { get; set; } = default!;

        /// <summary>The distinct employees backing the currently-selected rows.</summary>
        protected IReadOnlyCollection<int> SelectedIds => SelectedKeys.Select(key => key.EmployeeId).Distinct().ToArray();

        /// <summary>
        /// Selection is matched by member key, not by employee, so one employee appearing in two
        /// rows can be selected in one and not the other.
        /// </summary>
        protected bool IsSelected(IPeopleGroupMember member) => SelectedKeys.Contains(PeopleGroupMemberKey.For(member));
        /// <summary>
        /// The view never changes SelectedKeys itself; the host page toggles the key and passes the
        /// new set back down, so the checkbox updates only after that round trip.
        /// </summary>
        protected Task ToggleAsync(IPeopleGroupMember member) => OnToggleSelection.InvokeAsync(PeopleGroupMemberKey.For(member));
        /// <summary>
        /// Called only after at least one row saved, so a save where every row failed does not
        /// trigger a reload.
        /// </summary>
        protected Task NotifyDataChangedAsync() => OnDataChanged.InvokeAsync();
    }
}
