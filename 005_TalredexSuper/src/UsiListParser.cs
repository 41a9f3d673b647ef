/*
 * Turns fixed-width fund list text into an FvsParseResult. The first non-blank line gives the
 * header names and the second gives the column spans, as runs of dashes. Each later line becomes a
 * SuperFundCatalogRecord, keyed by its normalised USI. Rows with no USI, or whose "to" date is
 * before asOf (today by default), are counted as expired. Bad layouts return FvsParseResult.Failed
 * with a message instead of throwing.
 */
using System.Globalization;
using Talredex.Super.Saff;

namespace Talredex.Super;

/// <summary>
/// Parses the fixed-width superannuation fund USI list downloaded from the ATO Super Fund Lookup.
/// Column boundaries are taken from the runs of dashes in the separator row; rows without a USI or whose
/// "to" date has passed are counted as expired and skipped; a later row for the same USI replaces an earlier one.
/// </summary>
public static class UsiListParser
{
    public const string DefaultDownloadUrl = "https://superfundlookup.gov.au/Tools/DownloadUsiList?download=usi";

    public static FvsParseResult Parse(string content, DateOnly? asOf = null)
    {
        if (string.IsNullOrWhiteSpace(content))
        {
            return FvsParseResult.Failed("The USI list was empty.");
        }

        // Blank lines are dropped, so at least three non-blank lines (header, separator, one row)
        // are required.
        var lines = content.Replace("\r\n", "\n").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length < 3)
        {
            return FvsParseResult.Failed("The USI list contained no data rows.");
        }

        var header = lines[0];
        var separator = lines[1];
        if (!separator.TrimStart().StartsWith("-"))
        {
            return FvsParseResult.Failed("The USI list did not have the expected dashes separator row — layout may have changed.");
        }

        var ranges = ColumnRanges(separator);
        if (ranges.Count < 2)
        {
            return FvsParseResult.Failed("The USI list separator row did not describe enough columns.");
        }

        // Each header is reduced to lowercase letters and digits, so "Product Name" matches
        // "productname".
        var headers = ranges.Select(r => Normalise(Slice(header, r))).ToList();
        var abnColumn = headers.IndexOf("abn");
        var legalNameColumn = headers.IndexOf("fundname");
        var usiColumn = headers.IndexOf("usi");
        var fundNameColumn = headers.IndexOf("productname");
        var restrictionsColumn = headers.IndexOf("contributionrestrictions");
        // A missing column gives -1, and Slice turns that into null, so only the USI column is
        // required.
        var toColumn = headers.IndexOf("to");

        if (usiColumn < 0)
        {
            return FvsParseResult.Failed($"The USI list header had no USI column. Headers: {string.Join(", ", headers)}");
        }

        var today = asOf ?? DateOnly.FromDateTime(DateTime.Today);
        var byUsi = new Dictionary<string, SuperFundCatalogRecord>();
        var expired = 0;
        for (var i = 2; i < lines.Length; i++)
        {
            var line = lines[i];
            var usi = SaffNormalize.Usi(Slice(line, ranges, usiColumn));
            if (string.IsNullOrWhiteSpace(usi))
            {
                expired++;
                continue;
            }

            // A blank or non yyyy-MM-dd "to" value fails TryDate and the row is kept. A row whose
            // date equals today is also kept, because the test is strictly before.
            if (TryDate(Slice(line, ranges, toColumn), out var to) && to < today)
            {
                expired++;
                continue;
            }

            var fundName = Slice(line, ranges, fundNameColumn);
            var legalName = Slice(line, ranges, legalNameColumn);
            var restricted = string.Equals(Slice(line, ranges, restrictionsColumn), "Y", StringComparison.OrdinalIgnoreCase);
            // Assigning by key makes a later row with the same USI replace an earlier one. The
            // product name is used when present, else the fund name. A restriction value of "Y" in
            // any case marks the fund Restricted, and anything else Open.
            byUsi[usi] = new SuperFundCatalogRecord(
                usi,
                Slice(line, ranges, abnColumn),
                fundName ?? legalName,
                null, null, null, null,
                restricted ? "Restricted" : "Open");
        }

        return new FvsParseResult(byUsi.Values.ToList(), expired, null);
    }

    private static List<(int Start, int Length)> ColumnRanges(string separator)
    {
        var ranges = new List<(int Start, int Length)>();
        int? start = null;
        // The loop goes one past the end so that a dash run reaching the end of the separator is
        // closed. For example, "--- ----" gives (0,3) and (4,4).
        for (var i = 0; i <= separator.Length; i++)
        {
            var isDash = i < separator.Length && separator[i] == '-';
            if (isDash && start is null)
            {
                start = i;
            }
            else if (!isDash && start is not null)
            {
                ranges.Add((start.Value, i - start.Value));
                start = null;
            }
        }

        return ranges;
    }

    private static string? Slice(string line, List<(int Start, int Length)> ranges, int index)
    {
        if (index < 0 || index >= ranges.Count)
        {
            return null;
        }

        return Slice(line, ranges[index]);
    }

    /// <summary>
    /// A column starting past the end of a short line gives null. A column running past the end is
    /// cut to what is there, and a value that is blank after trimming also becomes null.
    /// </summary>
    private static string? Slice(string line, (int Start, int Length) range)
    {
        if (range.Start >= line.Length)
        {
            return null;
        }

        var available = Math.Min(range.Length, line.Length - range.Start);
        var value = line.Substring(range.Start, available).Trim();
        return value.Length == 0 ? null : value;
    }

    private static string Normalise(string? header) =>
        new string((header ?? "").Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();

    private static bool TryDate(string? raw, out DateOnly date) =>
        DateOnly.TryParseExact(raw ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
}
