// Stand-in for Punfai.Report.Wpf's WpfReportingService (the outside library no registry serves). Only the
// member its callers use.
using System.IO;

namespace Punfai.Report.Wpf
{
    public static class WpfReportingService
    {
        // The characters a Windows file name cannot hold.
        private static readonly char[] NotInFileName = ['<', '>', ':', '"', '/', '\\', '|', '?', '*'];

        /// <summary>The path for preferredFilename in outputFolder (and its subfolder when one is given), with
        /// the folders created and each character a file name cannot hold replaced by '_'. The same name gives
        /// the same path, so a new file replaces the last one.</summary>
        public static string PrepareOutputFilePath(string preferredFilename, string outputFolder, string? subfolder = null)
        {
            var folder = string.IsNullOrWhiteSpace(subfolder) ? outputFolder : Path.Combine(outputFolder, Safe(subfolder));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Safe(preferredFilename));
        }

        private static string Safe(string name)
            => new string(name.Select(c => c < ' ' || NotInFileName.Contains(c) ? '_' : c).ToArray()).Trim();
    }
}
