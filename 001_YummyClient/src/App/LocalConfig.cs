/*
 * Keeps string settings in memory and persists them as a JSON dictionary in "<name>.json" under a
 * storage folder. LoadAsync fills the working dictionary and a snapshot of the file contents.
 * Getters and Set require a loaded state and load on demand if needed. Set changes memory only and
 * notifies subscribers registered through Subscribe, while Save writes only when memory differs
 * from the snapshot. Reads fall back to a ".bak" copy and restore the primary from it. Writes go
 * to a ".tmp" file that then replaces the primary and refreshes the backup. After an unreadable
 * file, writes over the existing primary are refused until a write succeeds.
 */
using Nito.AsyncEx;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using Yummy.App;
using Yummy.Logging;

namespace Yummy.Client.App;

public class LocalConfig : IAppConfig
{
    public const string UserConfigFile = "userConfig";
    public const string UsernameKey = "username";
    public const string TokenKey = "token";
    public const string RememberMeKey = "rememberMe";
    public const string PasswordKey = "password";
    public const string BadInternetKey = "badInternet";
    public const string ConnectionsKey = "ConnectionsKey";
    public const string OrgCodeKey = "OrgCodeKey";
    public const string OrgDisplayNameKey = "OrgDisplayNameKey";
    public const string OrgStartMonthKey = "OrgStartMonthKey";
    public const string VisibleScreensKey = "VisibleScreensKey";
    public const string PalletMasterKey = "palletmaster";
    public const string StationNameKey = "StationNameKey";
    public const string DivisionFilterKey = "DivisionFilterKey";
    public const string PackLocationFilterKey = "PackLocationFilterKey";

    private readonly string storageFolder;
    readonly string fileName;
    readonly ILoggerFacade logger;
    /// <summary>
    /// Working copy edited by Set and Delete; null until LoadAsync succeeds.
    /// </summary>
    private Dictionary<string, string> dic;
    /// <summary>
    /// Contents as last loaded or saved; Save compares against it to skip unchanged writes.
    /// </summary>
    private Dictionary<string, string> dicOnFile;
    /// <summary>
    /// Serializes Write calls made through this instance.
    /// </summary>
    AsyncLock mutex = new ();
    /// <summary>
    /// True when both primary and backup failed to read; Write then refuses to overwrite an
    /// existing primary.
    /// </summary>
    bool lastReadFailed;
    bool loaded;

    public LocalConfig(string storageFolder, string name, ILoggerFacade logger)
    {
        this.fileName = name + ".json";
        this.storageFolder = storageFolder;
        this.logger = logger;
    }

    /// <summary>
    /// On failure dic stays as it was and loaded stays false, so the next getter retries through
    /// enforceLoaded.
    /// </summary>
    public async Task<bool> LoadAsync()
    {
        var readResult = await ReadCore();
        if (!readResult.success)
        {
            return false;
        }

        this.dic = readResult.dic;
        dicOnFile = CopyDic(dic);
        loaded = true;
        return true;
    }

    /// <summary>
    /// Needs a prior successful load, because unlike the getters it does not load on demand; the
    /// removal is not saved until Save.
    /// </summary>
    public bool Delete(string key)
    {
        return dic.Remove(key);
    }

    /// <summary>
    /// Returns the file contents without touching dic or loaded, though it still updates
    /// lastReadFailed and may restore the primary from backup.
    /// </summary>
    public async Task<Dictionary<string, string>> Read()
    {
        var result = await ReadCore();
        return result.dic;
    }

    private async Task<(bool success, Dictionary<string, string> dic)> ReadCore()
    {
        var directory = new DirectoryInfo(storageFolder);
        var file = new FileInfo(Path.Combine(directory.FullName, fileName));
        // A missing folder or file is a normal first run and yields an empty dictionary as
        // success.
        if (!directory.Exists || !file.Exists)
        {
            lastReadFailed = false;
            return (true, new Dictionary<string, string>());
        }

        var primaryRead = await TryReadFile(file);
        if (primaryRead.success)
        {
            lastReadFailed = false;
            return primaryRead;
        }

        logger.Warn("LocalConfig.Read primary file problem, attempting backup");
        var backupFile = new FileInfo(file.FullName + ".bak");
        if (backupFile.Exists)
        {
            var backupRead = await TryReadFile(backupFile);
            if (backupRead.success)
            {
                lastReadFailed = false;
                logger.Warn("LocalConfig.Read recovered from backup");
                // The backup contents are returned even if restoring the primary fails.
                RestorePrimaryFromBackup(file, backupFile);
                return backupRead;
            }
        }

        lastReadFailed = true;
        return (false, new Dictionary<string, string>());
    }

    private void RestorePrimaryFromBackup(FileInfo file, FileInfo backupFile)
    {
        try
        {
            File.Copy(backupFile.FullName, file.FullName, true);
        }
        catch (Exception exception2)
        {
            logger.Warn("LocalConfig.Read could not restore primary file from backup");
            logger.Error(exception2);
        }
    }

    /// <summary>
    /// Empty text and a JSON null both give an empty dictionary; FileShare.ReadWrite lets the read
    /// proceed while another handle has the file open for writing.
    /// </summary>
    private async Task<(bool success, Dictionary<string, string> dic)> TryReadFile(FileInfo file)
    {
        try
        {
            using FileStream fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, FileOptions.Asynchronous);
            using StreamReader reader = new (fileStream);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrEmpty(text))
            {
                return (true, new Dictionary<string, string>());
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
            return (true, dic ?? new Dictionary<string, string>());
        }
        catch (Exception exception)
        {
            logger.Warn("LocalConfig.Read problem");
            logger.Error(exception);
            return (false, new Dictionary<string, string>());
        }
    }

    public async Task<bool> Write(Dictionary<string, string> config)
    {
        var directory = new DirectoryInfo(this.storageFolder);
        var file = new FileInfo(Path.Combine(directory.FullName, fileName));
        if (!directory.Exists)
        {
            directory.Create();
        }

        var json = JsonConvert.SerializeObject(config);
        try
        {
            using (await mutex.LockAsync())
            {
                // Keeps an unreadable but existing primary on disk instead of overwriting it with
                // what may be an empty dictionary.
                if (this.lastReadFailed && file.Exists)
                {
                    logger.Warn("LocalConfig.Write refused to overwrite unreadable primary file");
                    return false;
                }

                var tempFile = file.FullName + ".tmp";
                var backupFile = file.FullName + ".bak";
                // WriteThrough asks the OS to push the data to disk before the swap that follows.
                using (FileStream fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough | FileOptions.Asynchronous))
                using (StreamWriter writer = new (fileStream))
                {
                    await writer.WriteAsync(json);
                    await writer.FlushAsync();
                    await fileStream.FlushAsync();
                    // The handles are closed here, before File.Replace and File.Move use the temp
                    // file; the Dispose calls at the end of the using blocks then have nothing
                    // left to do.
                    writer.Dispose();
                    fileStream.Dispose();

                    if (file.Exists)
                    {
                        // With a readable primary, File.Replace puts the temp file in place and
                        // moves the old primary to ".bak". With an unreadable one, the temp file
                        // is copied over it and ".bak" is left alone, so the last good backup
                        // survives.
                        var existingContent = await this.TryReadFile(file);
                        if (existingContent.success)
                        {
                            File.Replace(tempFile, file.FullName, backupFile, true);
                        }
                        else
                        {
                            logger.Warn("LocalConfig.Write primary file is unreadable; replacing primary without refreshing backup");
                            File.Copy(tempFile, file.FullName, true);
                            File.Delete(tempFile);
                        }
                    }
                    else
                    {
                        // First write: a plain rename, and no backup exists yet.
                        File.Move(tempFile, file.FullName);
                    }

                    this.lastReadFailed = false;
                }
            }
            return true;
        }
        catch (Exception exception)
        {
            logger.Warn("LocalConfig.Write problem");
            logger.Error(exception);
            return false;
        }
    }

    /// <summary>
    /// Blocks the calling thread for up to 500 ms while loading. A timeout gives the first
    /// exception; a load that finishes but fails gives the second.
    /// </summary>
    private void enforceLoaded()
    {
        if (!loaded)
        {
            if (!LoadAsync().Wait(500)) //block until config is loaded for another 1/2 second
            {
                throw new InvalidOperationException("load problem. Run LoadAsync first.");
            }

            if (!loaded)
            {
                throw new InvalidOperationException("Local config could not be loaded.");
            }
        }
    }

    public string Get(string key)
    {
        this.enforceLoaded();
        if (!TryGetValue(key, out var value))
        {
            return null;
        }

        return value;
    }

    /// <summary>
    /// Each typed getter returns null for a missing key or unparsable text. The parse uses the
    /// current culture, so "1.5" may not parse as a double under a culture with a comma decimal
    /// separator.
    /// </summary>
    public bool? GetBoolean(string key)
    {
        this.enforceLoaded();
        if (!TryGetValue(key, out var value))
        {
            return null;
        }

        if (!bool.TryParse(value, out var result))
        {
            return null;
        }

        return result;
    }

    public int? GetInt32(string key)
    {
        this.enforceLoaded();
        if (!TryGetValue(key, out var value))
        {
            return null;
        }

        if (!int.TryParse(value, out var result))
        {
            return null;
        }

        return result;
    }

    public long? GetInt64(string key)
    {
        this.enforceLoaded();
        if (!TryGetValue(key, out var value))
        {
            return null;
        }

        if (!long.TryParse(value, out var result))
        {
            return null;
        }

        return result;
    }

    public double? GetDouble(string key)
    {
        this.enforceLoaded();
        if (!TryGetValue(key, out var value))
        {
            return null;
        }

        if (!double.TryParse(value, out var result))
        {
            return null;
        }

        return result;
    }

    public decimal? GetDecimal(string key)
    {
        this.enforceLoaded();
        if (!TryGetValue(key, out var value))
        {
            return null;
        }

        if (!decimal.TryParse(value, out var result))
        {
            return null;
        }

        return result;
    }

    public DateTime? GetDateTime(string key)
    {
        this.enforceLoaded();
        if (!TryGetValue(key, out var value))
        {
            return null;
        }

        if (!DateTime.TryParse(value, out var result))
        {
            return null;
        }

        return result;
    }

    public DateTimeOffset? GetDateTimeOffset(string key)
    {
        this.enforceLoaded();
        if (!TryGetValue(key, out var value))
        {
            return null;
        }

        if (!DateTimeOffset.TryParse(value, out var result))
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// Tries the exact key first, then its lower-camel-case form, so a value stored as
    /// "connectionsKey" is found for ConnectionsKey.
    /// </summary>
    private bool TryGetValue(string key, out string value)
    {
        if (this.dic.TryGetValue(key, out value))
        {
            return true;
        }

        var legacyKey = ToLegacyCamelCaseKey(key);
        return legacyKey != key && this.dic.TryGetValue(legacyKey, out value);
    }

    /// <summary>
    /// Lowercases only the first character, so "OrgCodeKey" becomes "orgCodeKey". Keys that are
    /// empty or already start in lowercase come back unchanged, and TryGetValue then skips the
    /// second lookup.
    /// </summary>
    private static string ToLegacyCamelCaseKey(string key)
    {
        if (string.IsNullOrEmpty(key) || char.IsLower(key[0]))
        {
            return key;
        }

        Span<char> chars = stackalloc char[key.Length];
        chars[0] = char.ToLowerInvariant(key[0]);
        key.AsSpan(1).CopyTo(chars[1..]);
        return new string(chars);
    }

    /// <summary>
    /// Null removes the key, and any other value is stored as its ToString text under the exact key
    /// given, even if the old value was found through the legacy form. Nothing is written to disk
    /// until Save, and the result is always true.
    /// </summary>
    public bool Set(string key, object value)
    {
        this.enforceLoaded();
        var existing = dic.ContainsKey(key) ? dic[key] : null;
        if (value is null)
        {
            dic.Remove(key);
        }
        else
        {
            dic[key] = value.ToString();
        }

        try
        {
            var tuple = observables != null && observables.TryGetValue(key, out var found) ? found : null;
            if(tuple != null)
            {
                // Notifies only when the text form changes: stored "5" and Set(key, 5) raise
                // nothing. Subscribers receive the raw object, passed to Subject<T>.OnNext by
                // reflection.
                if(existing != value?.ToString())
                {
                    var subjectType = typeof(Subject<>).MakeGenericType(tuple.Item2);
                    subjectType.GetMethod("OnNext").Invoke(tuple.Item1, new object[] { value });
                }
            }
        }
        catch (Exception exception)
        {
            logger.Warn("LocalConfig.Set observable problem");
            logger.Error(exception);
        }

        return true;
    }

    /// <summary>
    /// On a failed write the snapshot is kept, so the next Save tries again.
    /// </summary>
    public async Task<bool> Save()
    {
        if (EqualDics(dic, dicOnFile))
        {
            return true;
        }

        var success = await Write(dic);
        if(success)
        {
            dicOnFile = CopyDic(dic);
        }
        return success;
    }

    private static Dictionary<string, string> CopyDic(Dictionary<string, string> dic)
    {
        var res = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> entry in dic)
        {
            res.Add(entry.Key, entry.Value);
        }
        return res;
    }

    /// <summary>
    /// Checks both directions, so an extra key on either side makes the dictionaries unequal.
    /// </summary>
    private static bool EqualDics(Dictionary<string, string> dic1, Dictionary<string, string> dic2)
    {
        foreach (KeyValuePair<string, string> entry in dic1)
        {
            if (!dic2.ContainsKey(entry.Key))
            {
                return false;
            }
        
            if (dic2[entry.Key] != entry.Value)
            {
                return false;
            }
        }

        foreach (KeyValuePair<string, string> entry in dic2)
        {
            if (!dic1.ContainsKey(entry.Key))
            {
                return false;
            }

            if (dic1[entry.Key] != entry.Value)
            {
                return false;
            }
        }

        return true;
    }

    public int[] GetIntArray(string key)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Maps a key to its Subject&lt;T&gt;, stored as object, and to T; null until the first
    /// Subscribe, and the first Subscribe for a key fixes T.
    /// </summary>
    Dictionary<string, Tuple<object, Type>> observables;
    /// <summary>
    /// Subscribers get only values from later Set calls, not the current value; disposing the
    /// result ends the subscription.
    /// </summary>
    public IDisposable Subscribe<T>(string key, Action<T> onNext)
    {
        if(observables == null)
        {
            observables = new Dictionary<string, Tuple<object, Type>>();
        }
        if(!observables.ContainsKey(key))
        {
            observables[key] = new Tuple<object, Type>(new Subject<T>(), typeof(T));
        }
        return (observables[key].Item1 as Subject<T>).Subscribe(onNext);
    }
}
