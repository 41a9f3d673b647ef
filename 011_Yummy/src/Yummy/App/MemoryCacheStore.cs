/*
 * Keeps cached values in a process-local concurrent dictionary, prefixing every key with the
 * store's prefix and a colon. Values are kept as the objects passed in rather than serialized.
 * Reads cast a value back to the requested type and return default, or an empty list, on a miss or
 * a type mismatch. Reads and clears across the whole prefix scan all keys while holding a lock on
 * the dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Serialisation;

namespace Yummy.App;

public class MemoryCacheStore: ICacheStore
{
    private readonly ConcurrentDictionary<string, object> data;
    private readonly string keyPrefix;

    public MemoryCacheStore(string keyPrefix)
    {
        this.keyPrefix = keyPrefix;
        this.data = new ConcurrentDictionary<string, object>();
    }

    private string getKey(string id)
    {
        // For example, prefix "farm" and id "7" give "farm:7". getKey("") gives "farm:", the
        // prefix that the whole-store scans match against.
        return this.keyPrefix + ":" + id;
    }

    public Task<bool> Exists(string key)
    {
        return Task.FromResult(data.ContainsKey(getKey(key)));
    }

    public Task<(bool exist, IEnumerable<string> missing)> Exists(IEnumerable<string> keys)
    {
        List<string> missing = new List<string>();
        foreach (string key in keys)
        {
            if (data.ContainsKey(getKey(key)) == false)
            {
                missing.Add(key);
            }
        }

        return Task.FromResult((exist: missing.Count == 0, missing.AsEnumerable()));
    }


    public Task<T> GetAsync<T>(string id)
    {
        // A stored value of another type is treated as absent, so the read returns default.
        if (data.TryGetValue(getKey(id), out var value) && value is T typedValue)
        {
            return Task.FromResult(typedValue);
        }

        return Task.FromResult(default(T));
    }

    public Task<IEnumerable<T>> GetManyAsync<T>(string key)
    {
        var prefixedKey = getKey(key) ;
       
        if (this.data.TryGetValue(prefixedKey, out var val))
        {
            // A List<T> stored by SetAsync also matches here, because it is an IEnumerable<T>.
            if (val is IEnumerable<T> list)
            {
                return Task.FromResult(list);
            }
        }

        var xx = new List<T>();
     return  Task.FromResult((IEnumerable<T>) xx);
    }

    public Task<IEnumerable<T>> GetAllAsync<T>()
    {
        string prefix = getKey("");
        List<T> result = new List<T>();

        // The lock only excludes other code that locks on data. Plain writes can still happen
        // during the scan, and the dictionary's enumerator tolerates them.
        lock (data)
        {
            foreach (var kvp in data)
            {
                if (!kvp.Key.StartsWith(prefix))
                    continue;

                if (kvp.Value is T typedValue)
                {
                    result.Add(typedValue);
                }
            }
        }

        return Task.FromResult(result.AsEnumerable());
    }
    
    public Task SetAsync<T>(string id, T value)
    {
        data[getKey(id)] = value!;
        return Task.CompletedTask;
    }

    public Task SetManyAsync<T>(string id, IEnumerable<T> value)
    {
        // The sequence reference is stored as given, so a lazy sequence is evaluated again each
        // time a reader enumerates it.
        data[getKey(id)] = value!;
        return Task.CompletedTask;
    }
    

    public Task ClearAsync<T>(string id)
    {
        data.TryRemove(getKey(id), out _);
        return Task.CompletedTask;
    }

    public Task ClearAsync<T>()
    {
        string prefix = getKey("");
        List<string> keysToRemove = new List<string>();

        lock (data)
        {
            foreach (var key in data.Keys)
            {
                if (key.StartsWith(prefix))
                    keysToRemove.Add(key);
            }

            foreach (var key in keysToRemove)
            {
                data.TryRemove(key, out _);
            }
        }

        return Task.CompletedTask;
    }

    public Task ClearAllAsync()
    {
        // Empties the whole dictionary in one call, without scanning for the prefix.
        data.Clear();
        return Task.CompletedTask;
    }
}
