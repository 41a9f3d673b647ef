/*
 * Keeps application settings as strings in a caller-supplied dictionary and parses them on read
 * into booleans, dates, numbers, integer lists, colours or protobuf objects. Writes put text back
 * into the same dictionary, either the value's ToString or a protobuf string. Loading always
 * succeeds at once, while saving and subscribing throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Logging;
using Yummy.Serialisation;
using Color = System.Drawing.Color;

namespace Yummy.App;

public class MemoryAppConfig: IAppConfig
{
    private readonly Dictionary<string, string> data;
    private readonly ILoggerFacade logger;
    private Dictionary<string, Tuple<object, Type>> observables;

    public MemoryAppConfig(Dictionary<string, string> data, ILoggerFacade logger)
    {
        // The dictionary is kept by reference rather than copied, so Set, SetProto and Delete
        // change the caller's instance, and the caller's changes show up in later reads.
        this.data = data;
        this.logger = logger;
    }

    public bool Delete(string key)
    {
        // Dictionary.Remove does nothing for a missing key, so Delete reports true whether or not
        // the key existed.
        data.Remove(key);
        return true;
    }

    public string Get(String key)
    {
        // A missing key gives null rather than throwing. A null key still throws
        // ArgumentNullException from the dictionary.
        if (!data.ContainsKey(key))
        {
            return null;
        }
        return data[key];
    }

    /// <summary>
    /// A missing key or an unparsable value gives null. The same holds for the typed getters
    /// below.
    /// </summary>
    public bool? GetBoolean(string key)
    {
        // bool.TryParse accepts "true" or "false" in any letter case, so "TRUE" gives true while
        // "1" or "yes" gives null.
        if (bool.TryParse(Get(key), out var r))
        {
            return r;
        }

        return null;
    }
    public DateTime? GetDateTime(string key)
    {
        // Parsing uses the current culture, so the same stored text can read as a different date,
        // or fail, under other regional settings.
        if(DateTime.TryParse(Get(key), out var result))
        {
            return result;
        }
        return null;
    }

    public DateTimeOffset? GetDateTimeOffset(string key)
    {
        if(DateTimeOffset.TryParse(Get(key), out var result))
        {
            return result;
        }
        return null;
    }

    public decimal? GetDecimal(string key)
    {
        if(decimal.TryParse(Get(key), out var result))
        {
            return result;
        }
        return null;
    }

    public double? GetDouble(string key)
    {
        if(double.TryParse(Get(key), out var result))
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// Text outside the Int32 range, such as "3000000000", fails to parse and gives null; GetInt64
    /// reads it.
    /// </summary>
    public int? GetInt32(string key)
    {
        if(int.TryParse(Get(key), out var result))
        {
            return result;
        }
        return null;
    }

    public long? GetInt64(string key)
    {
        if(long.TryParse(Get(key), out var result))
        {
            return result;
        }
        return null;
    }

    public int[] GetIntArray(string key)
    {
        var val = Get(key);
        // A missing key gives an empty array rather than null.
        if(val is null)
        {
            return Array.Empty<int>();
        }
        // Empty pieces are dropped, so "1,,2" gives [1, 2]. Unlike the nullable getters, a piece
        // that is not an integer makes int.Parse throw FormatException.
        return val.Split([','], StringSplitOptions.RemoveEmptyEntries)
                                        .Select(a => int.Parse(a))
                                        .ToArray();
    }

    public Color GetColor(String key, Color defaultColor)
    {
        // The value is a signed 32-bit ARGB integer with alpha in the high byte, so -16777216
        // (0xFF000000) gives opaque black. A missing or unparsable value falls back to
        // defaultColor.
        if (int.TryParse(Get(key), out var a))
        {
            return Color.FromArgb(a);
        }
        return defaultColor;
    }

    public T GetProto<T>(String key) where T : class
    {
        IYummySerializer ser = new ProtobufSerializer();
        // Reads the dictionary directly instead of through Get, and gives null for a missing key.
        if (data.TryGetValue(key, out var value))
        {
            try
            {
                return ser.Deserialize<T>(value)!;
            }
            catch(Exception x)
            {
                // Any deserialisation failure also gives null for the class type T, so callers
                // cannot tell a corrupt entry from a missing one. Nothing is logged.
                return default;
            }
        }
        return null;
    }

    public Task<bool> LoadAsync()
    {
        // Nothing is loaded because the data already lives in memory.
        return Task.FromResult(true);
    }

    public Task<bool> Save()
    {
        throw new NotSupportedException();
    }

    public bool Set(String key, Object value)
    {
        // A null value is stored as null.
        data[key] = value?.ToString();
        return true;
    }

    public bool SetProto<T>(String key, T value) where T : class
    {
        IYummySerializer ser = new ProtobufSerializer();
        try
        {
            // Protobuf output is turned into a string so it fits the string dictionary. The entry
            // is assigned only after serialisation succeeds, so a failure leaves any earlier value
            // in place.
            var str = ser.SerializeToString(value);
            data[key] = str;
            return true;
        }
        catch (Exception x)
        {
            // Logs the key and runtime type and then returns false instead of throwing.
            logger.Error($"set proto {key} as {value.GetType().Name}");
            logger.Error(x);
            return false;
        }
    }

    public IDisposable Subscribe<T>(String key, Action<T> onNext)
    {
        throw new NotSupportedException();
    }
}
