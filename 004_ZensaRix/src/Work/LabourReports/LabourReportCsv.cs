using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// Reads a saved recorded-work CSV into the page's rows. The "#" metadata records are skipped,
    /// the first other record is the header, and each column fills the row property of its own name,
    /// or else the first of its aliases the row has. Columns with no such property are not shown.
    /// </summary>
    public static class LabourReportCsv
    {
        private static readonly Dictionary<string, string[]> Aliases = new Dictionary<string, string[]>
        {
            ["ActivityName"] = new[] { "Activity" },
            ["LocationName"] = new[] { "Location" },
            ["EmployeeName"] = new[] { "Worker" },
            ["Status"] = new[] { "ComparisonStatus" },
            ["CalculatedAmount"] = new[] { "Amount" },
            ["CalculationBasis"] = new[] { "AmountBasis" },
            ["QuantityBasis"] = new[] { "RateBasis" },
            ["Quantity"] = new[] { "QuantityDisplay" },
            ["Rate"] = new[] { "RateDisplay", "Rates" },
            ["ReferenceRate"] = new[] { "ReferenceRateDisplay" },
            ["HostRates"] = new[] { "HostRatesDisplay" },
            ["ImportedRates"] = new[] { "ImportedRatesDisplay" },
            ["PayslipRates"] = new[] { "PayslipRatesDisplay" },
            ["PayOutcome"] = new[] { "PayOutcomes" },
            ["SourceLineCount"] = new[] { "LineCount" },
            ["ReviewMessages"] = new[] { "Review" },
        };

        public static List<T> Read<T>(TextReader reader) where T : new()
        {
            var records = Records(reader).Where(r => !(r.Count == 1 && r[0].Length == 0) && !r[0].StartsWith("#")).ToList();
            var rows = new List<T>();
            if (records.Count == 0)
                return rows;

            var properties = records[0].Select(column => Property(typeof(T), column)).ToArray();
            foreach (var record in records.Skip(1))
            {
                var row = new T();
                for (int i = 0; i < properties.Length && i < record.Count; i++)
                {
                    // An empty field leaves the property at its default ("" or null).
                    if (properties[i] == null || record[i].Length == 0)
                        continue;
                    var type = Nullable.GetUnderlyingType(properties[i].PropertyType) ?? properties[i].PropertyType;
                    properties[i].SetValue(row, Convert.ChangeType(record[i], type, CultureInfo.InvariantCulture));
                }
                rows.Add(row);
            }
            return rows;
        }

        private static PropertyInfo Property(Type type, string column)
        {
            var names = new[] { column }.Concat(Aliases.TryGetValue(column, out var aliases) ? aliases : Array.Empty<string>());
            return names.Select(name => type.GetProperty(name)).FirstOrDefault(p => p != null && p.CanWrite);
        }

        /// <summary>
        /// The CSV records as the recorded-work writers write them: fields split on commas, a quoted
        /// field may hold commas, line breaks and doubled quotes.
        /// </summary>
        private static IEnumerable<List<string>> Records(TextReader reader)
        {
            var record = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            int c;
            while ((c = reader.Read()) >= 0)
            {
                if (quoted)
                {
                    if (c != '"') field.Append((char)c);
                    else if (reader.Peek() == '"') field.Append((char)reader.Read());
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { record.Add(field.ToString()); field.Clear(); }
                else if (c == '\n')
                {
                    record.Add(field.ToString());
                    field.Clear();
                    yield return record;
                    record = new List<string>();
                }
                else if (c != '\r') field.Append((char)c);
            }
            if (field.Length > 0 || record.Count > 0)
            {
                record.Add(field.ToString());
                yield return record;
            }
        }
    }
}
