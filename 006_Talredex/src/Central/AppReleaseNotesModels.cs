/*
 * Mutable data classes for an app's release notes: a document carries identifying strings, source
 * references, sections tagged by audience and category, and approval fields, and has no logic of
 * its own. Lists start empty rather than null.
 */
using System.Collections.Generic;

namespace Talredex.Central;

public class AppReleaseNotesDocument
{
    public string AppCode { get; set; } = "";
    public string Version { get; set; } = "";
    public string Channel { get; set; } = "";
    public string CuteName { get; set; } = "";
    public string Summary { get; set; } = "";
    public List<AppReleaseNotesSourceRef> SourceRefs { get; set; } = new();
    public List<AppReleaseNotesSection> Sections { get; set; } = new();
    public bool Approved { get; set; }
    /// <summary>
    /// ApprovedBy and ApprovedAtUtc have no initializer, so both stay null until set, unlike the
    /// empty-string defaults above.
    /// </summary>
    public string ApprovedBy { get; set; }
    public System.DateTime? ApprovedAtUtc { get; set; }
}

public class AppReleaseNotesSourceRef
{
    public string Repo { get; set; } = "";
    public string Commit { get; set; } = "";
    public string Branch { get; set; }
}

public class AppReleaseNotesSection
{
    public string Audience { get; set; } = "";
    public string Category { get; set; } = "";
    public string Title { get; set; } = "";
    public string Body { get; set; } = "";
    public List<string> SourceCommits { get; set; } = new();
}
