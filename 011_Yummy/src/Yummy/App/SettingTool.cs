/*
 * Wraps a string-to-string settings dictionary with typed getters and a single writer. Every value
 * is kept as text: booleans as "1"/"0", numbers in the invariant culture, DateTime in round-trip
 * "o" form, arrays comma-joined, and colours as ARGB. ToSettingString writes the same forms that
 * the getters parse. SaveSetting changes the dictionary at once, then sends the saved event
 * without awaiting it and only logs any failure. LoadProperties uses reflection to copy settings
 * onto an object's properties by matching each setting's Key to a property name.
 */
namespace Yummy.App;

using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using Yummy.Logging;
using Yummy.Serialisation;
using Yummy.Types;

/// <summary>
/// Reads typed settings from the shared key/value dictionary and saves changes back to it,
/// announcing each save on the message stream: as a LocalSettingsSavedEvent for device-local
/// settings, else as a SettingsSavedEvent effective today.
/// </summary>
public class SettingTool
{
	readonly ILoggerFacade logger;
	readonly IMessageStream mediator;
	/// <summary>
	/// The caller's dictionary is used directly, not copied, so every holder of it sees saves; a
	/// null one is replaced by a private empty dictionary.
	/// </summary>
	readonly Dictionary<string, string> dic;
	readonly bool isLocal;

	public SettingTool(ILoggerFacade logger, IMessageStream mediator, Dictionary<string, string> dic, bool isLocal = false)
	{
		this.logger = logger;
		this.mediator = mediator;
		this.dic = dic ?? new Dictionary<string, string>();
		this.isLocal = isLocal;
	}

	public string Get(string key) => dic.TryGetValue(key, out var value) ? value : null;

	/// <summary>
	/// Only the exact text "1" reads true; any other stored text, "true" included, reads false, and
	/// a missing key reads null.
	/// </summary>
	public bool? GetBoolean(string key) => dic.TryGetValue(key, out var value) ? value == "1" : null;

	/// <summary>
	/// A missing key and unparsable text both give null, so callers cannot tell them apart.
	/// </summary>
	public int? GetInt32(string key) => dic.TryGetValue(key, out var value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : null;

	public long? GetInt64(string key) => dic.TryGetValue(key, out var value) && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : null;

	public double? GetDouble(string key) => dic.TryGetValue(key, out var value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : null;

	public decimal? GetDecimal(string key) => dic.TryGetValue(key, out var value) && decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var result) ? result : null;

	public DateTime? GetDateTime(string key) => dic.TryGetValue(key, out var value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var result) ? result : null;

	/// <summary>
	/// Unlike the scalar getters, a non-integer entry throws FormatException here instead of giving
	/// null. Empty entries are skipped, so "1,,2" gives [1, 2].
	/// </summary>
	public int[] GetIntArray(string key) => dic.TryGetValue(key, out var value)
		? value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(a => int.Parse(a, CultureInfo.InvariantCulture)).ToArray()
		: null;

	/// <summary>
	/// Entries are not trimmed, so "a, b" gives "a" and " b".
	/// </summary>
	public string[] GetStringArray(string key) => dic.TryGetValue(key, out var value) ? value.Split(',', StringSplitOptions.RemoveEmptyEntries) : null;

	/// <summary>
	/// Colours are stored as their signed ARGB integer.
	/// </summary>
	public Color GetColor(string key, Color defaultColor) =>
		dic.TryGetValue(key, out var value) && int.TryParse(value, out var argb) ? Color.FromArgb(argb) : defaultColor;

	/// <summary>
	/// Other objects are stored as base64 protobuf; a payload that does not decode reads as missing.
	/// </summary>
	public T GetProto<T>(string key) where T : class => (T)GetObject(key, typeof(T));

	public object GetObject(string key, Type t)
	{
		if (!dic.TryGetValue(key, out var value) || value is null) return null;
		try
		{
			return Utils.GetSerializer(SerializationMethod.Protobuf).Deserialize(value, t);
		}
		catch (Exception ex)
		{
			// Any deserialisation exception is logged and swallowed, so the caller sees the same
			// null as for a missing key.
			logger?.Warn("Setting {0} could not be read: {1}", key, ex.Message);
			return null;
		}
	}

	/// <summary>
	/// Every key starting with info.Key under an ordinal, case-sensitive match is included, and so
	/// is the bare prefix key if it is stored.
	/// </summary>
	public Dictionary<string, string> GetPrefixedDicString(AppSettingInfo info) =>
		dic.Keys.Where(a => a.StartsWith(info.Key, StringComparison.Ordinal)).ToDictionary(k => k, k => Get(k) ?? info.DefaultValue as string);

	/// <summary>
	/// A value that does not parse takes DefaultValue, or the type's default when DefaultValue is
	/// not that type. For example, with DefaultValue 5 and stored p.a=7 and p.b=x, the int version
	/// gives p.a 7 and p.b 5.
	/// </summary>
	public Dictionary<string, bool> GetPrefixedDicBool(AppSettingInfo info) =>
		dic.Keys.Where(a => a.StartsWith(info.Key, StringComparison.Ordinal)).ToDictionary(k => k, k => GetBoolean(k) ?? (info.DefaultValue as bool?).GetValueOrDefault());

	public Dictionary<string, decimal> GetPrefixedDicDecimal(AppSettingInfo info) =>
		dic.Keys.Where(a => a.StartsWith(info.Key, StringComparison.Ordinal)).ToDictionary(k => k, k => GetDecimal(k) ?? (info.DefaultValue as decimal?).GetValueOrDefault());

	public Dictionary<string, int> GetPrefixedDicInt(AppSettingInfo info) =>
		dic.Keys.Where(a => a.StartsWith(info.Key, StringComparison.Ordinal)).ToDictionary(k => k, k => GetInt32(k) ?? (info.DefaultValue as int?).GetValueOrDefault());

	/// <summary>
	/// Stores the value in the form the getters read and sends the saved event; a null value
	/// removes the key.
	/// </summary>
	public void SaveSetting(string key, object value)
	{
		// The text is built first, so a value that cannot be converted throws before the
		// dictionary changes.
		var text = ToSettingString(value);
		if (text is null) dic.Remove(key);
		else dic[key] = text;

		// A removal is announced too, with null as its text.
		var settings = new[] { (key, text) };
		// The send is not awaited; with a null mediator nothing is sent and the continuation is
		// skipped.
		Task<ResultMessage> sent = isLocal
			? mediator?.SendAsync(new LocalSettingsSavedEvent(Guid.NewGuid(), settings))
			: mediator?.SendAsync(new SettingsSavedEvent(Guid.NewGuid(), settings, DateTime.Today));
		// SaveSetting has already returned by the time this runs, so a faulted send or an
		// unsuccessful result only reaches the log.
		sent?.ContinueWith(t =>
		{
			if (t.IsFaulted) logger?.LogError(t.Exception!);
			else if (!t.Result.Success) logger?.Warn("Setting {0} not saved: {1}", key, t.Result.Message);
		});
	}

	/// <summary>
	/// The arms are tried in order: null, string, bool, Color, DateTime and the two array types are
	/// matched before the IFormattable arm, and only primitives and decimal take invariant
	/// formatting. Everything else goes to the protobuf serialiser, whose generic SerializeToString
	/// is called by reflection with the value's runtime type.
	/// </summary>
	public static string ToSettingString(object value) => value switch
	{
		null => null,
		string s => s,
		bool b => b ? "1" : "0",
		Color c => c.ToArgb().ToString(CultureInfo.InvariantCulture),
		DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
		int[] ints => string.Join(",", ints.Select(i => i.ToString(CultureInfo.InvariantCulture))),
		string[] strings => string.Join(",", strings),
		IFormattable f when value.GetType().IsPrimitive || value is decimal => f.ToString(null, CultureInfo.InvariantCulture),
		_ => (string)typeof(IYummySerializer).GetMethod(nameof(IYummySerializer.SerializeToString))!
			.MakeGenericMethod(value.GetType()).Invoke(Utils.GetSerializer(SerializationMethod.Protobuf), new[] { value }),
	};

	/// <summary>
	/// Applies each setting whose Key names a public property of subject; a missing or unreadable
	/// value gives the setting's DefaultValue. Prefixed settings fill a Dictionary property with
	/// every key that starts with the prefix.
	/// </summary>
	public static void LoadProperties(object subject, IEnumerable<AppSettingInfo> settingInfos, SettingTool s)
	{
		var type = subject.GetType();
		foreach (var info in settingInfos)
		{
			// Only public instance properties with a setter are filled; settings that match no
			// such property are skipped without notice.
			var property = type.GetProperty(info.Key, BindingFlags.Public | BindingFlags.Instance);
			if (property is null || property.SetMethod is null) continue;
			var propertyType = property.PropertyType;
			// The Nullable wrapper is stripped, so an int? property and an int property both read
			// through GetInt32.
			var destType = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
			// A prefix setting whose property is not a Dictionary falls through and is read as a
			// single key.
			if (info.IsPrefix && propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				// A dictionary whose value type is not one of the four listed sets the property to
				// null.
				object dicValue = propertyType.GetGenericArguments()[1].FullName switch
				{
					"System.String" => s.GetPrefixedDicString(info),
					"System.Int32" => s.GetPrefixedDicInt(info),
					"System.Boolean" => s.GetPrefixedDicBool(info),
					"System.Decimal" => s.GetPrefixedDicDecimal(info),
					_ => null,
				};
				property.SetValue(subject, dicValue);
				continue;
			}
			// The dispatch goes by full type name, so any unlisted type, enums included, is read
			// by GetObject as protobuf.
			object obj = destType.FullName switch
			{
				"System.String" => s.Get(info.Key),
				"System.Int32" => s.GetInt32(info.Key),
				"System.Int64" => s.GetInt64(info.Key),
				"System.DateTime" => s.GetDateTime(info.Key),
				"System.Boolean" => s.GetBoolean(info.Key),
				"System.Decimal" => s.GetDecimal(info.Key),
				"System.Double" => s.GetDouble(info.Key),
				"System.Int32[]" => s.GetIntArray(info.Key),
				"System.String[]" => s.GetStringArray(info.Key),
				_ => s.GetObject(info.Key, destType),
			};
			// A missing or unparsable value gives info.DefaultValue, which must be assignable to
			// the property, otherwise SetValue throws.
			property.SetValue(subject, obj ?? info.DefaultValue);
		}
	}
}
