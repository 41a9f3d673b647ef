/*
 * Converts entities to Records-table rows and back with Newtonsoft.Json and the shared
 * Serialisation.Utils.JsonSettings, so writing and reading use the same settings. Every From
 * overload ends at the three-argument form, which tags the row with typeof(T).FullName. T is the
 * static type at the call, so an entity passed as a base type is tagged with the base type's name
 * and must be read back under that name.
 */
using Newtonsoft.Json;

namespace Yummy.Client.DataStore;

/// <summary>
/// Turning entities into records and back, as JSON with the same settings SqliteDataStore writes with.
/// </summary>
public partial class SqliteLocalRecord
{
    /// <summary>
    /// The entity the record holds, read back from its JSON.
    /// </summary>
    public static T Rehydrate<T>(SqliteLocalRecord record)
    {
        // The ! only silences the nullable warning; stored JSON text of null still yields null.
        return JsonConvert.DeserializeObject<T>(record.Data, Serialisation.Utils.JsonSettings)!;
    }

    public static SqliteLocalRecord From<T>(T entity)
    {
        return From(entity, null, null);
    }

    public static SqliteLocalRecord From<T>(T entity, Guid primaryKey)
    {
        return From(entity, primaryKey, null);
    }

    public static SqliteLocalRecord From<T>(T entity, int primaryKey)
    {
        return From(entity, null, primaryKey);
    }

    public static SqliteLocalRecord From<T>(T entity, Guid? pkGuid, int? pkInt)
    {
        var data = JsonConvert.SerializeObject(entity, Serialisation.Utils.JsonSettings);
        return new SqliteLocalRecord(typeof(T).FullName!, pkGuid, pkInt, data);
    }

    /// <summary>
    /// ToArray runs the selectors and serialisation now, so each entity is serialised once however
    /// often the result is enumerated.
    /// </summary>
    public static IEnumerable<SqliteLocalRecord> FromMany<T>(IEnumerable<T> entities, Func<T, Guid> guidSelector)
    {
        return entities.Select(a => From(a, guidSelector(a))).ToArray();
    }

    public static IEnumerable<SqliteLocalRecord> FromMany<T>(IEnumerable<T> entities, Func<T, int> keySelector)
    {
        return entities.Select(a => From(a, keySelector(a))).ToArray();
    }

    public static IEnumerable<SqliteLocalRecord> FromMany<T>(IEnumerable<T> entities, Func<T, Guid?> guidSelector, Func<T, int?> intSelector)
    {
        return entities.Select(a => From(a, guidSelector(a), intSelector(a))).ToArray();
    }
}
