using System.Collections.Generic;

namespace NorraRel.Farm.Components.People
{
    /// <summary>Pre-flight view of one row inside the apply confirm box — what the row will write and any unresolved blockers.</summary>
    public sealed record PreviewRow(string DisplayName, string Summary, bool CanApply, bool AlreadyApplied, IReadOnlyList<string> Blockers);
}
