using System.Reflection;

namespace Yummy.Reporter;

/// <summary>
/// Turns records into the dictionaries that report templates read.
/// </summary>
public static class DicTool
{
    /// <summary>
    /// The record's public readable properties, by name.
    /// </summary>
    public static IDictionary<string, object> ToDic(object item)
    {
        var dic = new Dictionary<string, object>();
        foreach (var prop in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!prop.CanRead || prop.GetIndexParameters().Length > 0) continue;
            dic[prop.Name] = prop.GetValue(item)!;
        }
        return dic;
    }

    /// <summary>
    /// The data for a CSV report: "rows" holds one dictionary per record, which a template reads by
    /// field name and a report with no template writes as it is, the first record's names as the
    /// header row.
    /// </summary>
    public static Dictionary<string, object> ToTemplatedCsvData<T>(IEnumerable<T> records)
    {
        return new Dictionary<string, object>
        {
            ["rows"] = records.Select(a => ToDic(a!)).ToList()
        };
    }
}
