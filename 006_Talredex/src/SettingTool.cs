/*
 * Reads typed settings out of a private copy of a string-to-string dictionary and can push them
 * onto an object's properties. Each getter looks the key up and returns null, or a caller-given
 * default, when the key is missing or the text does not parse. LoadProperties walks AppSettingInfo
 * entries and finds a same-named property by reflection. It picks a getter from that property's
 * type, falls back to protobuf deserialization through GetObject, and then to the entry's
 * DefaultValue. Load replaces the whole dictionary, so later reads see only the new keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Talredex.App;

namespace Talredex
{
    public class SettingTool
    {
        /// <summary>
        /// Owned copy of the settings; the constructor and Load both copy into it, so later edits
        /// to the caller's dictionary do not show up here.
        /// </summary>
        private Dictionary<string, string> dic;

        public SettingTool()
        {
            this.dic = new Dictionary<string, string>();
        }
        public SettingTool(Dictionary<string, string> dic)
        {
            this.dic = CopyDic(dic);
        }

        public void Load(Dictionary<string, string> dic)
        {
            this.dic = CopyDic(dic);
        }

        /// <summary>
        /// Serializes value through the protobuf serializer and returns null instead of throwing
        /// when serialization fails.
        /// </summary>
        public string ToProtoString<T>(string key, T value) where T : class
        {
            var serializer = new TalredexProtobufSerializer();
            try
            {
                return serializer.SerializeToString(value);
            }
            catch (Exception)
            {
                return null;
            }
        }
        public string Get(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            return value;
        }
        public Guid? GetGuid(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            Guid result;
            if (Guid.TryParse(value, out result) == false)
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Only the exact text "1" counts as true; "true", "True" or "0" all give false, and null
        /// comes back only for a missing key.
        /// </summary>
        public bool? GetBoolean(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            if (value == "1")
            {
                return true;
            }
            return false;
        }
        public int? GetInt32(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            int result;
            if (int.TryParse(value, out result) == false)
            {
                return null;
            }
            return result;
        }
        public long? GetInt64(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            long result;
            if (long.TryParse(value, out result) == false)
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// The double, decimal, DateTime and DateTimeOffset parsing below uses the current culture,
        /// so "1,5" reads as 1.5 only where the comma is the decimal separator.
        /// </summary>
        public double? GetDouble(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            double result;
            if (double.TryParse(value, out result) == false)
            {
                return null;
            }
            return result;
        }
        public decimal? GetDecimal(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            decimal result;
            if (decimal.TryParse(value, out result) == false)
            {
                return null;
            }
            return result;
        }
        public DateTime? GetDateTime(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            DateTime result;
            if (DateTime.TryParse(value, out result) == false)
            {
                return null;
            }
            return result;
        }
        public DateTimeOffset? GetDateTimeOffset(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            DateTimeOffset result;
            if (DateTimeOffset.TryParse(value, out result) == false)
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Splits on commas and drops empty pieces, so "1,,2," gives [1, 2]; a piece that is not an
        /// integer, such as "x", makes int.Parse throw rather than return null.
        /// </summary>
        public int[] GetIntArray(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            return value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => int.Parse(a)).ToArray();
        }
        /// <summary>
        /// Pieces are not trimmed, so "a, b" yields "a" and " b".
        /// </summary>
        public string[] GetStringArray(string key)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return null;
            }
            return value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// The value is a signed 32-bit ARGB integer: "-16777216" is 0xFF000000, opaque black. A
        /// missing or unparsable value returns defaultColor.
        /// </summary>
        public System.Drawing.Color GetColor(string key, System.Drawing.Color defaultColor)
        {
            string value;
            if (dic.TryGetValue(key, out value) == false)
            {
                return defaultColor;
            }
            int argb = 0;
            if (int.TryParse(value, out argb))
            {
                return System.Drawing.Color.FromArgb(argb);
            }
            return defaultColor;
        }
        /// <summary>
        /// A missing key and a failed deserialization both give null, since default(T) is null
        /// under the class constraint.
        /// </summary>
        public T GetProto<T>(string key) where T : class
        {
            var serializer = new TalredexProtobufSerializer();
            if (dic.TryGetValue(key, out string str))
            {
                try
                {
                    return serializer.Deserialize<T>(str);
                }
                catch (Exception)
                {
                    return default(T);
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same contract as GetProto, but the target type is given at run time, which lets
        /// LoadProperties fill properties of types it has no specific getter for.
        /// </summary>
        public object GetObject(string key, Type t)
        {
            var serializer = new TalredexProtobufSerializer();
            if (dic.TryGetValue(key, out string str))
            {
                try
                {
                    return serializer.Deserialize(str, t);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Collects every key that starts with info.Key, including info.Key itself when present,
        /// and keeps the full key in the result. A null stored value falls back to DefaultValue
        /// when that is a string.
        /// </summary>
        public Dictionary<string, string> GetPrefixedDicString(AppSettingInfo info)
        {
            var newDic = new Dictionary<string, string>();
            string defaultValue = info.DefaultValue as string;
            var keyList = dic.Keys.Where(a => a.StartsWith(info.Key));
            foreach (var key in keyList)
            {
                newDic.Add(key, Get(key) ?? defaultValue );
            }
            return newDic;
        }
        /// <summary>
        /// Every key here exists, so GetBoolean never returns null: each entry is true for "1" and
        /// false otherwise, and the default is not reached.
        /// </summary>
        public Dictionary<string, bool> GetPrefixedDicBool(AppSettingInfo info)
        {
            var newDic = new Dictionary<string, bool>();
            bool? defaultValue = info.DefaultValue as bool?;
            var keyList = dic.Keys.Where(a => a.StartsWith(info.Key));
            foreach (var key in keyList)
            {
                newDic.Add(key, GetBoolean(key) ?? defaultValue.GetValueOrDefault());
            }
            return newDic;
        }
        public Dictionary<string, decimal> GetPrefixedDicDecimal(AppSettingInfo info)
        {
            var newDic = new Dictionary<string, decimal>();
            decimal? defaultValue = info.DefaultValue as decimal?;
            var keyList = dic.Keys.Where(a => a.StartsWith(info.Key));
            foreach (var key in keyList)
            {
                newDic.Add(key, GetDecimal(key) ?? defaultValue.GetValueOrDefault());
            }
            return newDic;
        }
        /// <summary>
        /// Example: with prefix "Rate." and entries "Rate.A"="3" and "Rate.B"="x", the result maps
        /// Rate.A to 3 and Rate.B to DefaultValue if that is a boxed int, else 0.
        /// </summary>
        public Dictionary<string, int> GetPrefixedDicInt(AppSettingInfo info)
        {
            var newDic = new Dictionary<string, int>();
            int? defaultValue = info.DefaultValue as int?;
            var keyList = dic.Keys.Where(a => a.StartsWith(info.Key));
            foreach (var key in keyList)
            {
                newDic.Add(key, GetInt32(key) ?? defaultValue.GetValueOrDefault());
            }
            return newDic;
        }

        /// <summary>
        /// Copies with the default comparer, so a case-insensitive source becomes case-sensitive
        /// here; a null argument throws when enumerated.
        /// </summary>
        private static Dictionary<string, string> CopyDic(Dictionary<string, string> dic)
        {
            var info = new Dictionary<string, string>();
            foreach (var a in dic)
            {
                info.Add(a.Key, a.Value);
            }
            return info;
        }
        private static bool EqualDics(Dictionary<string, string> dic1, Dictionary<string, string> dic2)
        {
            foreach (var a in dic1)
            {
                if (dic2.ContainsKey(a.Key) == false)
                {
                    return false;
                }
                if (dic2[a.Key] != a.Value)
                {
                    return false;
                }
            }
            foreach (var a in dic2)
            {
                if (dic1.ContainsKey(a.Key) == false)
                {
                    return false;
                }
                if (dic1[a.Key] != a.Value)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Each info.Key names both a settings key and a public property of subject; entries with
        /// no such property are skipped.
        /// </summary>
        public static void LoadProperties(object subject, IEnumerable<AppSettingInfo> settingInfos, SettingTool s)
        {
            var type = subject.GetType();
            foreach (var info in settingInfos)
            {
                var property = type.GetProperty(info.Key);
                if (property != null)
                {
                    var destType = property.PropertyType;
                    object obj = null;
                    bool isDic = false;
                    // Unwrapping Nullable<T> lets an int? property use the same Int32 case as int;
                    // the getters already return nullable values, so null can be assigned.
                    if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        // Nullable types
                        destType = property.PropertyType.GetGenericArguments()[0];
                    }
                    else if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(Dictionary<,>) && info.IsPrefix)
                    {
                        // For a prefix entry on a Dictionary<K,V> property, V picks the prefixed
                        // getter; these build Dictionary<string, V>, so SetValue accepts the
                        // result only when K is string.
                        destType = property.PropertyType.GetGenericArguments()[1];
                        isDic = true;
                    }
                    if (isDic)
                    {
                        switch (destType?.FullName)
                        {
                            case "System.String": obj = s.GetPrefixedDicString(info); break;
                            case "System.Int32": obj = s.GetPrefixedDicInt(info); break;
                            case "System.Boolean": obj = s.GetPrefixedDicBool(info); break;
                            case "System.Decimal": obj = s.GetPrefixedDicDecimal(info); break;
                        }
                        // A value type with no case leaves obj null, so the property is set to
                        // null; DefaultValue is not applied to dictionary properties.
                        property.SetValue(subject, obj);
                    }
                    else
                    {
                        // Types without a case here, Guid and DateTimeOffset included, go to
                        // GetObject and are read as protobuf text.
                        switch (destType?.FullName)
                        {
                            case "System.String": obj = s.Get(info.Key); break;
                            case "System.Int32": obj = s.GetInt32(info.Key); break;
                            case "System.Int64": obj = s.GetInt64(info.Key); break;
                            case "System.DateTime": obj = s.GetDateTime(info.Key); break;
                            case "System.Boolean": obj = s.GetBoolean(info.Key); break;
                            case "System.Decimal": obj = s.GetDecimal(info.Key); break;
                            case "System.Double": obj = s.GetDouble(info.Key); break;
                            case "System.Int32[]": obj = s.GetIntArray(info.Key); break;
                            case "System.String[]": obj = s.GetStringArray(info.Key); break;
                            default: obj = s.GetObject(info.Key, destType); break;
                        }
                        // A missing key or unparsable value yields null, which is replaced by
                        // info.DefaultValue; if that is also null on a non-nullable property,
                        // reflection assigns the type's default value.
                        property.SetValue(subject, obj ?? info.DefaultValue);
                    }
                }
            }
        }
    }
}
