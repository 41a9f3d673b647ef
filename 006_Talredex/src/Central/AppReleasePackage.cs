/*
 * Data class for one app package release: its version and channel, the container and name that
 * locate its file, and optional fields. Properties without initializers, such as Sha256 and
 * PublishedAtUtc, stay null until set.
 */
namespace Talredex.Central;

/// <summary>One release of one app on one channel.</summary>
public sealed class AppReleasePackage
{
    public string AppCode { get; set; } = "";
    public string Channel { get; set; } = "";
    public string Version { get; set; } = "";
    public string PackageKind { get; set; } = "";
    public string InstallScope { get; set; }
    public string BlobContainer { get; set; } = "";
    public string BlobName { get; set; } = "";
    public string Sha256 { get; set; }
    public bool IsMandatory { get; set; }
    public string CuteName { get; set; }
    public string ReleaseNotes { get; set; }
    public string TargetOrganisationCode { get; set; }
    public System.DateTime? PublishedAtUtc { get; set; }
}
