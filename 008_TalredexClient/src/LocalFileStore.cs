/*
 * Saves a string dictionary as a pretty-printed JSON file in one folder, and keeps a ".bak" copy
 * of the previous version. Writes go to a ".tmp" file first and then replace the primary, which
 * moves the old primary to the backup. Reads fall back to the backup when the primary cannot be
 * parsed, and they copy the backup over the primary. The shared lastReadFailed flag stops Write
 * from overwriting a file that could not be read. ReadAsync and Write hold the semaphore while
 * they touch the files.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using Talredex.Logging;
using Microsoft.Extensions.Logging;

namespace Talredex.Client;

public class LocalFileStore
{
    /// <summary>
    /// The constructor appends ".json", so this name gives "settings.json".
    /// </summary>
    public const string DefaultFileName = "settings";

    private readonly string storageFolder;
    private readonly string fileName;
    private readonly ILogger logger;
    /// <summary>
    /// This flag is true only when both the primary and the backup failed to parse. While it is
    /// set, Write refuses to touch an existing file, and any successful read or write clears it.
    /// </summary>
    private bool lastReadFailed;

    /// <summary>
    /// A single-slot semaphore, so only one ReadAsync or Write works on the files at a time.
    /// </summary>
    private SemaphoreSlim mutex = new SemaphoreSlim(1, 1);
    public LocalFileStore(string storageFolder, string name, ILogger<LocalFileStore> logger)
    {
        fileName = name + ".json";
        this.storageFolder = storageFolder;
        this.logger = logger;

    }



    public Dictionary<string, string> Read()
    {

        var dirInfo = new DirectoryInfo(this.storageFolder);
        var fileInfo = new FileInfo(Path.Combine(dirInfo.FullName, this.fileName));
        // A missing folder or file means empty settings and is not a failure, so the first Write
        // can create the file.
        if (!dirInfo.Exists || !fileInfo.Exists)
        {
            lastReadFailed = false;
            return new Dictionary<string, string>();
        }
        var (ok, settings) = TryRead(fileInfo);
        if (ok)
        {
            lastReadFailed = false;
            return settings;
        }

        this.logger.Warn("LocalSettingStore.Read primary file problem, attempting backup");

        // The backup path is the primary path plus ".bak", for example "settings.json.bak", which
        // is the same name Write gives to File.Replace.
        var backupFileInfo = new FileInfo(fileInfo.FullName + ".bak");
        if (backupFileInfo.Exists)
        {
            (ok, settings) = TryRead(backupFileInfo);
            if (ok)
            {
                lastReadFailed = false;
                this.logger.Warn("LocalSettingStore.Read recovered from backup");
                // Copying the readable backup over the primary lets the next read succeed from the
                // primary file.
                RestorePrimaryFromBackup(fileInfo, backupFileInfo);
                return settings;
            }
        }
        // Empty settings are returned, but the flag makes a later Write refuse, so the damaged
        // file is not replaced with empty data.
        lastReadFailed = true;
        return new Dictionary<string, string>();
    }

    private (bool, Dictionary<string, string>) TryRead(FileInfo file)
    {
        try
        {
            using FileStream fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Dictionary<string, string> settings = JsonSerializer.Deserialize<Dictionary<string, string>>(fileStream, TalredexJsonSerializer.OptionsPretty);
            // A file holding JSON null deserializes to null, and this counts as a successful read
            // of empty settings.
            if (settings == null)
            {
                return (true, new Dictionary<string, string>());
            }
            return (true, settings);
        }
        catch (Exception e)
        {
            this.logger.Warn("LocalSettingStore.Read deserialize problem");
            this.logger.Error(e);
        }
        // Any exception while opening or parsing gives the failure tuple, and this starts the
        // backup fallback in the caller.
        return (false, new Dictionary<string, string>());
    }


    public async Task<Dictionary<string, string>> ReadAsync()
    {
        var dirInfo = new DirectoryInfo(this.storageFolder);
        var fileInfo = new FileInfo(Path.Combine(dirInfo.FullName, this.fileName));
        if (!dirInfo.Exists || !fileInfo.Exists)
        {
            lastReadFailed = false;
            return new Dictionary<string, string>();
        }
        // The existence check above runs before the semaphore is taken; only the reading and the
        // restore run under it.
        await mutex.WaitAsync();
        try
        {
            var (ok, settings) = await TryReadAsync(fileInfo);
            if (ok)
            {
                lastReadFailed = false;
                return settings;
            }

            this.logger.Warn("LocalSettingStore.ReadAsync primary file problem, attempting backup");

            var backupFileInfo = new FileInfo(fileInfo.FullName + ".bak");
            if (backupFileInfo.Exists)
            {
                (ok, settings) = await TryReadAsync(backupFileInfo);
                if (ok)
                {
                    lastReadFailed = false;
                    this.logger.Warn("LocalSettingStore.ReadAsync recovered from backup");
                    RestorePrimaryFromBackup(fileInfo, backupFileInfo);
                    return settings;
                }
            }
            lastReadFailed = true;
        }
        finally
        {
            mutex.Release();
        }

        return new Dictionary<string, string>();
    }

    private void RestorePrimaryFromBackup(FileInfo file, FileInfo backupFile)
    {
        try
        {
            // The primary is overwritten with the backup, and a copy failure is only logged, so
            // the caller still gets the recovered data.
            File.Copy(backupFile.FullName, file.FullName, true);
        }
        catch (Exception e)
        {
            this.logger.Warn("LocalSettingStore.Read could not restore primary file from backup");
            this.logger.Error(e);
        }
    }

    private async Task<(bool, Dictionary<string, string>)> TryReadAsync(FileInfo file)
    {
        try
        {
            await using var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var settings = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(stream, TalredexJsonSerializer.OptionsPretty);
            if (settings == null)
            {
                return (true, new Dictionary<string, string>());
            }
            return (true, settings);
        }
        catch (Exception e)
        {
            this.logger.Warn("LocalSettingStore.Read deserialize problem");
            this.logger.Error(e);
        }

        return (false, new Dictionary<string, string>());
    }

    public async Task<IResult> Write(Dictionary<string, string> settings)
    {
        var dirInfo = new DirectoryInfo(this.storageFolder);
        var fileInfo = new FileInfo(Path.Combine(dirInfo.FullName, this.fileName));
        if (!dirInfo.Exists)
        {
            // The folder is created on demand, so the first write works even before any file
            // exists.
            dirInfo.Create();
        }

        await mutex.WaitAsync();
        try
        {
            // If the last read failed and a file exists, the write stops here so that settings
            // that could not be read are not lost.
            if (lastReadFailed && fileInfo.Exists)
            {
                return Result.Fail("Local settings were not readable; refusing to overwrite them.");
            }

            var tempFile = fileInfo.FullName + ".tmp";
            var backupFile = fileInfo.FullName + ".bak";
            await using var stream = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None);
            await JsonSerializer.SerializeAsync(stream, settings, TalredexJsonSerializer.OptionsPretty);
            // The stream is disposed explicitly so the temp file is closed before File.Replace or
            // File.Move moves it.
            await stream.DisposeAsync();

            if (fileInfo.Exists)
            {
                // File.Replace puts the new content in place and moves the old primary to ".bak"
                // in one call; this backup is what Read falls back to.
                File.Replace(tempFile, fileInfo.FullName, backupFile, true);
            }
            else
            {
                // When there is no primary yet, there is nothing to back up, so the temp file is
                // simply renamed.
                File.Move(tempFile, fileInfo.FullName);
            }
            lastReadFailed = false;
        }
        catch (Exception e)
        {
            this.logger.Warn("LocalSettingStore.Write problem");
            this.logger.Error(e);
            // Any exception becomes a failed Result with its message, so callers do not see the
            // exception itself.
            return Result.Fail(e.Message);
        }
        finally
        {
            mutex.Release();
        }

        return Result.Succeed("ok");


    }




}
