/*
 * Builds a preview panel by hand with a RenderTreeBuilder. A header shows the title, the counts of
 * ready, already applied and review rows, and a confirm button that raises OnConfirm. One article
 * follows per row, holding its name, summary and blockers. The ready count is taken from the Ready
 * parameter and is not counted from Items.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace NorraRel.Farm.Components.People;

public class PreviewPanel : ComponentBase
{
    [Parameter] public string Title { get; set; } = "Preview";
    [Parameter] public int Ready { get; set; }
    [Parameter] public IReadOnlyList<PreviewRow> Items { get; set; } = [];
    [Parameter] public bool IsBusy { get; set; }
    [Parameter] public bool CanSubmit { get; set; }
    [Parameter] public EventCallback OnConfirm { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "employment-bulk-preview");
        builder.AddAttribute(2, "aria-live", "polite");

        builder.OpenElement(3, "header");
        builder.OpenElement(4, "div");

        builder.OpenElement(5, "h3");
        builder.AddContent(6, Title);
        builder.CloseElement();

        builder.OpenElement(7, "p");
        builder.AddContent(8, Ready);
        builder.AddContent(9, " ready, ");
        builder.AddContent(10, Items.Count(item => item.AlreadyApplied));
        builder.AddContent(11, " already applied, ");
        // A row that cannot apply and is not already applied is counted as needing review.
        builder.AddContent(12, Items.Count(item => !item.CanApply && !item.AlreadyApplied));
        builder.AddContent(13, " require review.");
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(14, "\n        ");

        builder.OpenElement(15, "button");
        builder.AddAttribute(16, "type", "button");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirm));
        // The button is disabled while busy, when nothing is ready, or when the parent disallows
        // submission.
        builder.AddAttribute(18, "disabled", IsBusy || Ready == 0 || !CanSubmit);
        builder.AddContent(19, "Confirm and queue ");
        builder.AddContent(20, Ready);
        builder.CloseElement();

        builder.CloseElement();

        // Sequence numbers 21 to 28 repeat on each pass because they mark source positions and do
        // not number elements. With no key set, rows are diffed by position.
        foreach (PreviewRow row in Items)
        {
            // CanApply is checked first, so a row that can apply and is also flagged as already
            // applied gets "is-ready".
            string rowClass = row.CanApply ? "is-ready" : row.AlreadyApplied ? "is-noop" : "is-blocked";

            builder.OpenElement(21, "article");
            builder.AddAttribute(22, "class", rowClass);

            builder.OpenElement(23, "strong");
            builder.AddContent(24, row.DisplayName);
            builder.CloseElement();

            builder.OpenElement(25, "span");
            builder.AddContent(26, row.Summary);
            builder.CloseElement();

            foreach (string blocker in row.Blockers)
            {
                builder.OpenElement(27, "em");
                builder.AddContent(28, blocker);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
