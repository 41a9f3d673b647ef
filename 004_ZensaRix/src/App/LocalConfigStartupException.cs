/*
 * Carries the paths of the settings file and its backup when local user settings cannot be read,
 * so the error dialog can show both.
 */
namespace ZensaRix.App;
public class LocalConfigStartupException : Exception
{
    public LocalConfigStartupException(string configPath, string backupPath)
        : base("FMS could not read the local user settings file.")
    {
        ConfigPath = configPath;
        BackupPath = backupPath;
    }

    public string ConfigPath { get; }
    public string BackupPath { get; }
}
