using System;
using System.Linq;
using System.Threading.Tasks;

namespace Yummy.App
{
    public interface IAppConfig
    {
        // Load/sync from storage
        Task<bool> LoadAsync();

        // Primitive-ish getters
        string? Get(string key);
        /// <summary>
        /// Nullable returns let callers tell an absent or unusable value apart from a default.
        /// </summary>
        bool? GetBoolean(string key);
        int? GetInt32(string key);
        long? GetInt64(string key);
        double? GetDouble(string key);
        decimal? GetDecimal(string key);
        DateTime? GetDateTime(string key);
        DateTimeOffset? GetDateTimeOffset(string key);

        int[]? GetIntArray(string key);

        // Mutations
        bool Set(string key, object? value);
        /// <summary>
        /// Set and Delete report success as a bool. Changes reach storage only through Save.
        /// </summary>
        bool Delete(string key);

        // Save changes back to storage
        Task<bool> Save();

        // Subscribe to typed value changes for a key
        IDisposable Subscribe<T>(string key, Action<T> onNext);
    }
}
