/*
 * Renders a selectable table of employees who have no date of birth. When FieldWriter.CanWrite is
 * true it also renders a save bar and a date input on every row. The class gives the inherited
 * view its field key, its labels and a local validator. Selection, entered values, per-row errors,
 * the saving flag and the save action all come from inherited members that the markup calls:
 * ToggleAsync, EntryValue, OnEntryChanged, rowErrors, isSaving and SaveAsync. CanWrite is read
 * once per render and decides whether the save bar, the entry column, its header and the entry
 * cells appear.
 */
using System;
using System.Globalization;
using System.Linq;
using Talredex;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components.People;

public class MissingDobGroupView : RemediationGroupViewBase
{
    /// <summary>
    /// Blazor CSS-isolation attribute. It is added without a value to every element so that this
    /// component's scoped stylesheet selectors match. Text passed to AddMarkupContent bypasses the
    /// builder, so the attribute is written into those markup strings by hand.
    /// </summary>
    private const string Scope = "b-kdi8f4t6re";

    /// <summary>
    /// Field key and labels used by the inherited logic. The save button text below is written out
    /// on its own, so a label change has to be made in both places.
    /// </summary>
    protected override string Field => "dateOfBirth";

    protected override string FieldLabel => "date of birth";

    protected override string FieldLabelPlural => "dates of birth";

    /// <summary>
    /// Accepts only the yyyy-MM-dd form that an HTML date input uses, parsed with the invariant
    /// culture and with no whitespace allowed. "1990-04-17" parses and goes on to
    /// Employee.ValidateDoB. "17/04/1990", an empty string or null returns the local error and
    /// never reaches it.
    /// </summary>
    protected override (bool isValid, string message) ValidateLocal(string value)
    {
        if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var dob))
        {
            return (false, "Enter a valid date.");
        }
        return Employee.ValidateDoB(dob);
    }

    /// <summary>
    /// Every element has a constant sequence number so Blazor's diff can match frames between
    /// renders. Numbers skipped by a branch that is not taken are allowed, because they only need
    /// to be fixed per source position and rising in order. Each row in the loop reuses the same
    /// numbers, 45 to 95.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Read once so the save bar, the colgroup, the header and the entry cells all agree within
        // one render. If only one of those checks changed, the header and body columns would no
        // longer line up.
        var canWrite = FieldWriter.CanWrite;

        if (canWrite)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "people-groups-savebar");
            builder.AddAttribute(2, Scope);

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, Scope);
            builder.OpenElement(5, "strong");
            builder.AddAttribute(6, Scope);
            builder.AddContent(7, PendingCount);
            builder.CloseElement();
            builder.AddContent(8, " entered");
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n        ");

            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // The button is disabled when nothing has been entered or a save is running, which
            // stops a second SaveAsync from starting from this button. Blazor leaves the attribute
            // out when the value is false.
            builder.AddAttribute(13, "disabled", isSaving || PendingCount == 0);
            builder.AddAttribute(14, Scope);
            builder.AddContent(15, isSaving ? "Saving…" : "Save dates of birth");
            builder.CloseElement();

            // The status message is shown only when it is not blank.
            if (!string.IsNullOrWhiteSpace(saveMessage))
            {
                builder.OpenElement(16, "em");
                builder.AddAttribute(17, Scope);
                builder.AddContent(18, saveMessage);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "people-groups-table-wrap");
        builder.AddAttribute(21, Scope);
        builder.OpenElement(22, "table");
        builder.AddAttribute(23, "class", "people-groups-table");
        builder.AddAttribute(24, Scope);

        builder.OpenElement(25, "colgroup");
        builder.AddAttribute(26, Scope);
        // Five fixed columns (checkbox, name, employer, email, mobile), then the entry column in
        // write mode, then the badge column. That gives 6 or 7 cols, matching the 6 or 7 header
        // cells.
        builder.AddMarkupContent(27,
            $"<col class=\"people-groups-check-col\" {Scope}>\n            <col {Scope}>\n            <col {Scope}>\n            <col {Scope}>\n            <col {Scope}>");
        if (canWrite)
        {
            builder.AddMarkupContent(28, $"<col class=\"people-groups-entry-col\" {Scope}>");
        }
        builder.AddMarkupContent(29, $"<col class=\"people-groups-worker-col\" {Scope}>");
        builder.CloseElement();
        builder.AddMarkupContent(30, "\n        ");

        builder.OpenElement(31, "thead");
        builder.AddAttribute(32, Scope);
        builder.OpenElement(33, "tr");
        builder.AddAttribute(34, Scope);
        builder.AddMarkupContent(35, $"<th {Scope}></th>\n                ");
        builder.AddMarkupContent(36, $"<th {Scope}>Name</th>\n                ");
        builder.AddMarkupContent(37, $"<th {Scope}>Employer</th>\n                ");
        builder.AddMarkupContent(38, $"<th {Scope}>Email</th>\n                ");
        builder.AddMarkupContent(39, $"<th {Scope}>Mobile</th>");
        // Uses the same CanWrite test as the colgroup and the row entry cell, so header and body
        // column counts stay equal.
        if (canWrite)
        {
            builder.AddMarkupContent(40, $"<th {Scope}>Date of birth</th>");
        }
        builder.AddMarkupContent(41, $"<th {Scope}>ID</th>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n        ");

        builder.OpenElement(43, "tbody");
        builder.AddAttribute(44, Scope);
        // Only rows of type MissingDobRow are drawn. Any other row type in Rows is skipped.
        foreach (var row in Rows.OfType<MissingDobRow>())
        {
            var selected = IsSelected(row);

            builder.OpenElement(45, "tr");
            // A null class makes Blazor leave the attribute off on rows that are not selected.
            builder.AddAttribute(46, "class", selected ? "is-selected" : null);
            // Clicking anywhere on the row toggles its selection. foreach gives each iteration its
            // own row variable, so each handler toggles its own row.
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleAsync(row)));
            builder.AddAttribute(48, Scope);

            builder.OpenElement(49, "td");
            // Stops a checkbox click from reaching the row handler. Without this, one click would
            // fire both the checkbox onchange and the row onclick, toggling twice and leaving the
            // selection unchanged.
            builder.AddEventStopPropagationAttribute(50, "onclick", true);
            builder.AddAttribute(51, Scope);
            builder.OpenElement(52, "input");
            builder.AddAttribute(53, "type", "checkbox");
            builder.AddAttribute(54, "checked", selected);
            builder.AddAttribute(55, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => ToggleAsync(row)));
            builder.AddAttribute(56, "aria-label", "Select " + row.DisplayName);
            builder.AddAttribute(57, Scope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(58, "\n                    ");

            builder.OpenElement(59, "td");
            builder.AddAttribute(60, "class", "people-groups-name-cell");
            builder.AddAttribute(61, Scope);
            builder.OpenElement(62, "span");
            builder.AddAttribute(63, Scope);
            builder.AddContent(64, row.DisplayName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(65, "\n                    ");

            builder.OpenElement(66, "td");
            builder.AddAttribute(67, Scope);
            builder.AddContent(68, row.EmployerName);
            builder.CloseElement();
            builder.AddMarkupContent(69, "\n                    ");

            builder.OpenElement(70, "td");
            builder.AddAttribute(71, Scope);
            builder.AddContent(72, Display(row.Email));
            builder.CloseElement();
            builder.AddMarkupContent(73, "\n                    ");

            builder.OpenElement(74, "td");
            builder.AddAttribute(75, Scope);
            builder.AddContent(76, Display(row.PhoneMobile));
            builder.CloseElement();

            if (canWrite)
            {
                // Copied to a local so the onchange closure and the rowErrors lookup both use this
                // row's id.
                var employeeId = row.EmployeeId;

                builder.OpenElement(77, "td");
                builder.AddAttribute(78, "class", "people-groups-entry-cell");
                // Stops clicks in the date picker from toggling the row's selection.
                builder.AddEventStopPropagationAttribute(79, "onclick", true);
                builder.AddAttribute(80, Scope);
                builder.OpenElement(81, "input");
                builder.AddAttribute(82, "type", "date");
                // The value comes from EntryValue, and edits go back only through OnEntryChanged.
                // onchange fires when the input commits a value, not on each keystroke.
                builder.AddAttribute(83, "value", EntryValue(employeeId));
                builder.AddAttribute(84, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                    (ChangeEventArgs e) => OnEntryChanged(employeeId, e)));
                // Inputs are locked while a save is running, so entries cannot change during
                // SaveAsync.
                builder.AddAttribute(85, "disabled", isSaving);
                builder.AddAttribute(86, "aria-label", "Date of birth for " + row.DisplayName);
                builder.AddAttribute(87, Scope);
                builder.CloseElement();

                // A message appears under the input only when rowErrors holds an entry for this
                // employee id. Because it sits inside this branch, it never shows in read-only
                // mode.
                if (rowErrors.TryGetValue(employeeId, out var error))
                {
                    builder.OpenElement(88, "div");
                    builder.AddAttribute(89, "class", "people-groups-entry-error");
                    builder.AddAttribute(90, Scope);
                    builder.AddContent(91, error);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.OpenElement(92, "td");
            builder.AddAttribute(93, Scope);
            // A row with a WorkerId value gets the Universal badge and a row without one gets
            // Local. The two branches use separate sequence numbers.
            if (row.WorkerId.HasValue)
            {
                builder.AddMarkupContent(94,
                    $"<span class=\"people-groups-badge is-universal\" title=\"Has a Universal WorkerId\" {Scope}>Universal</span>");
            }
            else
            {
                builder.AddMarkupContent(95,
                    $"<span class=\"people-groups-badge is-local\" title=\"Local EmployeeId only\" {Scope}>Local</span>");
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        // Closes tbody, then the table, then the wrap div opened before it.
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
