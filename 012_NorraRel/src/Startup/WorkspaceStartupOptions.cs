/*
 * Display texts and the external sign-in address, each with a default.
 */
namespace NorraRel.Startup;

public sealed class WorkspaceStartupOptions
{
    public string AppName { get; set; } = "NorraRel";
    public string ProductName { get; set; } = "Talredex Workspace";
    public string Tagline { get; set; } = "Sign in to continue.";
    public string ExternalSignInUrl { get; set; } = "/login";
}
