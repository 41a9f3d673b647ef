/*
 * Renders a selectable table of employees who have no fund member number, showing the fund name
 * and USI of each row for context. When FieldWriter.CanWrite is true it adds a save bar and a
 * free-text member number input per row. Unlike its sibling group views, the class does not
 * override ValidateLocal, so entries are left to the inherited implementation. Selection, entered
 * values, per-row errors, the saving flag and SaveAsync all come from inherited members that the
 * markup calls.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components.People;

public class MissingMemberNumberGroupView : RemediationGroupViewBase
{
    /// <summary>
    /// Blazor CSS-isolation attribute for this component. It is set on every element, and typed by
    /// hand into the raw markup strings that bypass the builder.
    /// </summary>
    private const string Scope = "b-herbhczqs4";

    /// <summary>
    /// Key and labels read by the inherited logic. The "Save member numbers" button text is
    /// separate and must be kept in step with them.
    /// </summary>
    protected override string Field => "superMemberNumber";

    protected override string FieldLabel => "member number";

    protected override string FieldLabelPlural => "member numbers";

    /// <summary>
    /// Fixed sequence numbers let Blazor match frames between renders. Numbers belonging to
    /// branches that are not rendered simply leave gaps, and every row in the loop reuses the same
    /// numbers, 45 to 97.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Read once per render. The save bar, the entry col, the header cell and the row entry
        // cells all depend on this one value, so the columns stay aligned.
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
            // The button is disabled with nothing pending or during a save, which keeps this
            // button from starting overlapping saves. Blazor omits disabled when it is false.
            builder.AddAttribute(13, "disabled", isSaving || PendingCount == 0);
            builder.AddAttribute(14, Scope);
            builder.AddContent(15, isSaving ? "Saving…" : "Save member numbers");
            builder.CloseElement();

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
        // Five fixed columns (checkbox, name, employer, fund, USI), then the entry column in write
        // mode, then the badge column. That gives 6 or 7 in all, matching the header.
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
        builder.AddMarkupContent(38, $"<th {Scope}>Fund</th>\n                ");
        builder.AddMarkupContent(39, $"<th {Scope}>USI</th>");
        // Same condition as the colgroup and the entry cells, so header and body cell counts
        // match.
        if (canWrite)
        {
            builder.AddMarkupContent(40, $"<th {Scope}>Member number</th>");
        }
        builder.AddMarkupContent(41, $"<th {Scope}>ID</th>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n        ");

        builder.OpenElement(43, "tbody");
        builder.AddAttribute(44, Scope);
        // Only MissingMemberNumberRow items are rendered. Other row types in Rows are skipped.
        foreach (var row in Rows.OfType<MissingMemberNumberRow>())
        {
            var selected = IsSelected(row);

            builder.OpenElement(45, "tr");
            // A null class is dropped by Blazor, so only selected rows get is-selected.
            builder.AddAttribute(46, "class", selected ? "is-selected" : null);
            // A click on the row toggles it. Each foreach iteration has its own row variable, so
            // every handler targets its own row.
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleAsync(row)));
            builder.AddAttribute(48, Scope);

            builder.OpenElement(49, "td");
            // Stops the checkbox click from bubbling to the row. Otherwise onchange and the row
            // onclick would both toggle it, undoing the change.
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
            builder.AddContent(72, Display(row.SuperFundName));
            builder.CloseElement();
            builder.AddMarkupContent(73, "\n                    ");

            builder.OpenElement(74, "td");
            builder.AddAttribute(75, Scope);
            builder.AddContent(76, Display(row.SuperFundUsi));
            builder.CloseElement();

            if (canWrite)
            {
                // Kept as a local so the closure and the rowErrors lookup use this row's id.
                var employeeId = row.EmployeeId;

                builder.OpenElement(77, "td");
                builder.AddAttribute(78, "class", "people-groups-entry-cell");
                // Clicks inside the entry box do not toggle row selection.
                builder.AddEventStopPropagationAttribute(79, "onclick", true);
                builder.AddAttribute(80, Scope);
                builder.OpenElement(81, "input");
                builder.AddAttribute(82, "type", "text");
                // The limit of 20 characters is enforced by the browser while typing. This class
                // does not check it again.
                builder.AddAttribute(83, "maxlength", "20");
                builder.AddAttribute(84, "placeholder", "Member no.");
                // Shown from EntryValue and written back only through OnEntryChanged when the
                // input commits a change.
                builder.AddAttribute(85, "value", EntryValue(employeeId));
                builder.AddAttribute(86, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                    (ChangeEventArgs e) => OnEntryChanged(employeeId, e)));
                // Inputs are locked while a save is running.
                builder.AddAttribute(87, "disabled", isSaving);
                builder.AddAttribute(88, "aria-label", "Member number for " + row.DisplayName);
                builder.AddAttribute(89, Scope);
                builder.CloseElement();

                // The error for this employee id is shown under the input, only in write mode.
                if (rowErrors.TryGetValue(employeeId, out var error))
                {
                    builder.OpenElement(90, "div");
                    builder.AddAttribute(91, "class", "people-groups-entry-error");
                    builder.AddAttribute(92, Scope);
                    builder.AddContent(93, error);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.OpenElement(94, "td");
            builder.AddAttribute(95, Scope);
            // Rows with a WorkerId value show the Universal badge, and the rest show Local.
            if (row.WorkerId.HasValue)
            {
                builder.AddMarkupContent(96,
                    $"<span class=\"people-groups-badge is-universal\" title=\"Has a Universal WorkerId\" {Scope}>Universal</span>");
            }
            else
            {
                builder.AddMarkupContent(97,
                    $"<span class=\"people-groups-badge is-local\" title=\"Local EmployeeId only\" {Scope}>Local</span>");
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        // Closes tbody, then the table, then the wrap div.
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
