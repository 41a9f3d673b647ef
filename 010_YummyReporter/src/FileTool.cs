namespace Yummy.Reporter;

/// <summary>
/// Where the reporters put the files they write.
/// </summary>
public static class FileTool
{
    // The characters a Windows file name cannot hold.
    private static readonly char[] NotInFileName = ['<', '>', ':', '"', '/', '\\', '|', '?', '*'];

    /// <summary>
    /// The path for preferredFilename in outfolder (and its subfolder when one is given), with the
    /// folders created and the name made safe. The same name gives the same path, so a new report
    /// replaces the last one.
    /// </summary>
    public static string PrepareOutputFilePath(string preferredFilename, string outfolder, string? subfolder = null)
    {
        var folder = string.IsNullOrWhiteSpace(subfolder) ? outfolder : Path.Combine(outfolder, SafeFile(subfolder));
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, SafeFile(preferredFilename));
    }

    /// <summary>
    /// The name with each character that a file name cannot hold replaced by '_'.
    /// </summary>
    public static string SafeFile(string name)
    {
        var chars = name.Select(c => c < ' ' || NotInFileName.Contains(c) ? '_' : c).ToArray();
        return new string(chars).Trim();
    }
}
