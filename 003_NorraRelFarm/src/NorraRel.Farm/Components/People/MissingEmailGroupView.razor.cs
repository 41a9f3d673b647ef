/*
 * Renders a selectable table of employees who have no email. When the user can write, it adds a
 * save bar and an email input on each row. Each entry is checked only by Employee.ValidateEmail.
 * Selection, entered values, per-row errors, the saving flag and the save action come from the
 * inherited view members the markup calls. There is no Email column, so the table has one column
 * fewer than its date-of-birth counterpart and uses a wider entry column.
 */
using System.Linq;
using Talredex;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components.People;

public class MissingEmailGroupView : RemediationGroupViewBase
{
    /// <summary>
    /// Blazor CSS-isolation attribute for this component. It is placed on every element, including
    /// by hand inside the raw markup strings, so the scoped styles apply to them.
    /// </summary>
    private const string Scope = "b-370qdgffl9";

    /// <summary>
    /// Key and labels read by the inherited logic. The "Save emails" button text is written out
    /// separately below.
    /// </summary>
    protected override string Field => "email";

    protected override string FieldLabel => "email";

    protected override string FieldLabelPlural => "emails";

    /// <summary>
    /// There is no local parsing. The raw value goes straight to Employee.ValidateEmail, and its
    /// tuple is returned as it is.
    /// </summary>
    protected override (bool isValid, string message) ValidateLocal(string value)
        => Employee.ValidateEmail(value);

    /// <summary>
    /// Sequence numbers stay fixed per source position so Blazor can diff renders. The body numbers
    /// start at 42, one lower than the date-of-birth group, because this header has one fewer cell.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Read once, so the save bar, the entry col, the header cell and the entry cells are all
        // present or all absent together.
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
            // The button is disabled with no pending entries or while a save is running, which
            // stops overlapping SaveAsync calls from this button. false drops the attribute.
            builder.AddAttribute(13, "disabled", isSaving || PendingCount == 0);
            builder.AddAttribute(14, Scope);
            builder.AddContent(15, isSaving ? "Saving…" : "Save emails");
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
        // Four fixed columns (checkbox, name, employer, mobile), the wide entry column in write
        // mode, then the badge column. That gives 5 or 6 in all, matching the header cells.
        builder.AddMarkupContent(27,
            $"<col class=\"people-groups-check-col\" {Scope}>\n            <col {Scope}>\n            <col {Scope}>\n            <col {Scope}>");
        if (canWrite)
        {
            builder.AddMarkupContent(28, $"<col class=\"people-groups-entry-wide-col\" {Scope}>");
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
        builder.AddMarkupContent(38, $"<th {Scope}>Mobile</th>");
        // Same CanWrite condition as the colgroup, so the header and the body rows have the same
        // number of cells.
        if (canWrite)
        {
            builder.AddMarkupContent(39, $"<th {Scope}>New email</th>");
        }
        builder.AddMarkupContent(40, $"<th {Scope}>ID</th>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(41, "\n        ");

        builder.OpenElement(42, "tbody");
        builder.AddAttribute(43, Scope);
        // Rows that are not MissingEmailRow are skipped.
        foreach (var row in Rows.OfType<MissingEmailRow>())
        {
            var selected = IsSelected(row);

            builder.OpenElement(44, "tr");
            // A null class is omitted by Blazor, so only selected rows carry is-selected.
            builder.AddAttribute(45, "class", selected ? "is-selected" : null);
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleAsync(row)));
            builder.AddAttribute(47, Scope);

            builder.OpenElement(48, "td");
            // Keeps a checkbox click from also reaching the row's onclick. Otherwise one click
            // would toggle the row twice and change nothing.
            builder.AddEventStopPropagationAttribute(49, "onclick", true);
            builder.AddAttribute(50, Scope);
            builder.OpenElement(51, "input");
            builder.AddAttribute(52, "type", "checkbox");
            builder.AddAttribute(53, "checked", selected);
            builder.AddAttribute(54, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => ToggleAsync(row)));
            builder.AddAttribute(55, "aria-label", "Select " + row.DisplayName);
            builder.AddAttribute(56, Scope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n                    ");

            builder.OpenElement(58, "td");
            builder.AddAttribute(59, "class", "people-groups-name-cell");
            builder.AddAttribute(60, Scope);
            builder.OpenElement(61, "span");
            builder.AddAttribute(62, Scope);
            builder.AddContent(63, row.DisplayName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(64, "\n                    ");

            builder.OpenElement(65, "td");
            builder.AddAttribute(66, Scope);
            builder.AddContent(67, row.EmployerName);
            builder.CloseElement();
            builder.AddMarkupContent(68, "\n                    ");

            builder.OpenElement(69, "td");
            builder.AddAttribute(70, Scope);
            builder.AddContent(71, Display(row.PhoneMobile));
            builder.CloseElement();

            if (canWrite)
            {
                // A per-row local, so the change handler and the error lookup refer to this
                // employee.
                var employeeId = row.EmployeeId;

                builder.OpenElement(72, "td");
                builder.AddAttribute(73, "class", "people-groups-entry-cell");
                // Typing or clicking in the email box does not toggle the row's selection.
                builder.AddEventStopPropagationAttribute(74, "onclick", true);
                builder.AddAttribute(75, Scope);
                builder.OpenElement(76, "input");
                // type=email and the placeholder are only browser hints. ValidateLocal is this
                // class's own check on the value.
                builder.AddAttribute(77, "type", "email");
                builder.AddAttribute(78, "placeholder", "name@example.com");
                builder.AddAttribute(79, "value", EntryValue(employeeId));
                builder.AddAttribute(80, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                    (ChangeEventArgs e) => OnEntryChanged(employeeId, e)));
                // Entries are frozen while isSaving is true.
                builder.AddAttribute(81, "disabled", isSaving);
                builder.AddAttribute(82, "aria-label", "New email for " + row.DisplayName);
                builder.AddAttribute(83, Scope);
                builder.CloseElement();

                // The error text for this employee id is shown under its input, and only in write
                // mode.
                if (rowErrors.TryGetValue(employeeId, out var error))
                {
                    builder.OpenElement(84, "div");
                    builder.AddAttribute(85, "class", "people-groups-entry-error");
                    builder.AddAttribute(86, Scope);
                    builder.AddContent(87, error);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.OpenElement(88, "td");
            builder.AddAttribute(89, Scope);
            // A WorkerId value gives the Universal badge and a missing one gives Local.
            if (row.WorkerId.HasValue)
            {
                builder.AddMarkupContent(90,
                    $"<span class=\"people-groups-badge is-universal\" title=\"Has a Universal WorkerId\" {Scope}>Universal</span>");
            }
            else
            {
                builder.AddMarkupContent(91,
                    $"<span class=\"people-groups-badge is-local\" title=\"Local EmployeeId only\" {Scope}>Local</span>");
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        // Closes tbody, then the table, then the outer wrap div.
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
