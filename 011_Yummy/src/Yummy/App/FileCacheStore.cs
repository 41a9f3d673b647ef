/*
 * Stores cached values as files in one folder, one file per key, named by the key plus an
 * extension chosen from the serializer's method. Writes create the folder when it is missing and
 * overwrite any earlier file for the key. Reads return default, or an empty list, when the file is
 * absent. Single values are written as one payload. Lists are serialized item after item into one
 * stream and read back in batches through Utils.ProcessFile, so a key written by SetManyAsync is
 * read with GetManyAsync.
 */
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.App;

public class FileCacheStore : ICacheStore
{
    private string folder;
    private IYummySerializer sz;

    public FileCacheStore(string folder, IYummySerializer sz)
    {
        this.folder = folder;
        this.sz = sz;
    }

    private void ensurePath()
    {
        if (Directory.Exists(folder) == false)
        {
            Directory.CreateDirectory(folder);
        }
    }

    private string getFileName(string key)
    {
        // The key goes into the file name unchanged, so key "season" with JSON gives "season.json"
        // inside the folder.
        return Path.Combine(folder, key + "." + getFileExt(sz.SerializationMethod));
    }

    private static string getFileExt(SerializationMethod method)
    {
        // Any serialization method other than JSON or Protobuf throws here, which fails every read
        // and write for that serializer.
        return method switch
        {
            SerializationMethod.JSON => "json",
            SerializationMethod.Protobuf => "proto",
            _ => throw new NotImplementedException()
        };
    }

    public async Task<bool> Exists(string key)
    {
        return File.Exists(getFileName(key));
    }

    public async Task<(bool exist, IEnumerable<string> missing)> Exists(IEnumerable<string> keys)
    {
        List<string> missing = new List<string>();
        foreach (string key in keys)
        {
            if (await Exists(key) == false)
            {
                missing.Add(key);
            }
        }

        // exist is true only when no key is missing, so an empty key list gives true with nothing
        // missing.
        return (exist: missing.Count == 0, missing);
    }

    public async Task ClearAsync<T>(string key)
    {
        // Errors from building the name or deleting the file are caught, so clearing does not fail
        // the caller.
        try
        {
            File.Delete(getFileName(key));
        }
        catch (Exception ex)
        {
            // swallow
        }
    }

    public async Task<T?> GetAsync<T>(string key)
    {
        string fn = getFileName(key);
        if (File.Exists(fn) == false)
        {
            return default(T);
        }

        using Stream file = File.OpenRead(fn);

        // The whole file is buffered in memory before it is deserialized.
        MemoryStream ms = new MemoryStream();
        await file.CopyToAsync(ms);
        var contents = ms.ToArray();

        return sz.Deserialize<T>(contents);
    }

    public async Task<IEnumerable<T>> GetManyAsync<T>(string key)
    {
        List<T> list = new List<T>();
        if (File.Exists(getFileName(key)) == false)
        {
            return list;
        }

        Func<IEnumerable<T>, Task> nextBatchCallback = (batch) =>
        {
            list.AddRange(batch);
            return Task.CompletedTask;
        };
        CancellationTokenSource cts = new CancellationTokenSource();
        // Reads the file back with the serializer's method, matching the item-by-item stream
        // that SetManyAsync writes.
        await Utils.ProcessFile<T>(getFileName(key), sz.SerializationMethod, nextBatchCallback, cts.Token);
        return list;
    }

    public async Task SetAsync<T>(string key, T value)
    {
        ensurePath();
        using FileStream stream = new FileStream(getFileName(key), FileMode.Create, FileAccess.Write, FileShare.None);
        byte[] payload = sz.Serialize<T>(value);
        await stream.WriteAsync(payload, 0, payload.Length);
    }

    public async Task SetManyAsync<T>(string key, IEnumerable<T> list)
    {
        ensurePath();
        // Items are serialized into a memory buffer first, and the buffer is then copied to the
        // file in one step.
        using var mstream = new MemoryStream();
        {
            using (FileStream stream = new FileStream(getFileName(key), FileMode.Create, FileAccess.Write, FileShare.None))
            {
                foreach (T item in list)
                {
                    sz.Serialize<T>(mstream, item);
                }

                // The position is reset to 0 so that the copy starts at the first serialized item
                // rather than at the end of the buffer.
                mstream.Position = 0;
                await mstream.CopyToAsync(stream);
            }
        }
    }
}
