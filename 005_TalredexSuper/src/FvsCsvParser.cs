// =============================================================================
// SAFF — THE CONTRACTOR SUPERANNUATION FUND MODULE
// =============================================================================
// NAMESPACE:   Talredex.Super
// =============================================================================
// PURPOSE:     Parses the ATO Fund Validation Service CSV export.
// DEPENDENCIES: SaffNormalize
// NOTES:       Every lookup is alias-driven. An unrecognised header is a hard
//              failure rather than a guess — a silently wrong row is worse than
//              a refused import.
// ERROR HANDLING:
//   - Empty file           → Failed("…empty")
//   - No USI column found  → Failed(names the headers actually seen)
//   - Blank USI row        → counted in SkippedLines
// =============================================================================

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Talredex.Super.Saff;

namespace Talredex.Super;

/// <summary>
/// Turns the FVS CSV text into catalogue records keyed by normalised USI; the header row picks
/// column positions once, and every data row is read through those positions.
/// </summary>
public static class FvsCsvParser
{
    // The ATO's headers have varied between releases; each column is looked up
    // by the first alias found in the header.
    private static readonly string[] UsiHeaders =
    [
        "usi", "uniquesuperannuationidentifier", "fundusi", "productusi",
    ];
    /// <summary>
    /// Only the USI column is required; any other alias list with no match leaves its index at -1,
    /// and that field is then null on every record.
    /// </summary>
    private static readonly string[] AbnHeaders = ["abn", "fundabn", "productabn"];
    private static readonly string[] NameHeaders =
        ["productname", "fundproductname", "fundname", "name", "organisationname"];
    private static readonly string[] EsaHeaders = ["esa", "electronicserviceaddress", "electronicserviceaddressalias", "esaalias"];
    private static readonly string[] BsbHeaders = ["bsb", "bankbsb", "accountbsb"];
    private static readonly string[] AccountNumberHeaders = ["accountnumber", "bankaccountnumber", "accountno"];
    private static readonly string[] AccountNameHeaders = ["accountname", "bankaccountname"];
    private static readonly string[] StatusHeaders =
        ["status", "fundstatus", "productstatus", "contributionrestrictionstatus"];

    public static FvsParseResult Parse(string csvContent)
    {
        // A null or whitespace-only input fails here, before any splitting.
        if (string.IsNullOrWhiteSpace(csvContent))
        {
            return FvsParseResult.Failed("The FVS file was empty.");
        }

        var lines = SplitLines(csvContent);
        // Blank lines are already gone, so a file holding only a header row fails here too.
        if (lines.Count < 2)
        {
            return FvsParseResult.Failed("The FVS file contained no data rows.");
        }

        // Header cells are reduced to lowercase letters and digits before alias matching, so "Fund
        // ABN" or "fund_abn" both become "fundabn".
        var header = ParseLine(lines[0]).Select(NormaliseHeader).ToList();
        var usiIndex = IndexOf(header, UsiHeaders);
        if (usiIndex < 0)
        {
            return FvsParseResult.Failed(
                "The FVS file header had no recognisable USI column. Headers: " + string.Join(", ", header));
        }

        var abnIndex = IndexOf(header, AbnHeaders);
        var nameIndex = IndexOf(header, NameHeaders);
        var esaIndex = IndexOf(header, EsaHeaders);
        var bsbIndex = IndexOf(header, BsbHeaders);
        var accountNumberIndex = IndexOf(header, AccountNumberHeaders);
        var accountNameIndex = IndexOf(header, AccountNameHeaders);
        var statusIndex = IndexOf(header, StatusHeaders);

        var byUsi = new Dictionary<string, SuperFundCatalogRecord>();
        var skipped = 0;

        for (var i = 1; i < lines.Count; i++)
        {
            var fields = ParseLine(lines[i]);
            // A row whose USI cell is missing, or normalises to blank, is counted as skipped
            // rather than failing the file.
            var usi = SaffNormalize.Usi(Field(fields, usiIndex));
            if (string.IsNullOrWhiteSpace(usi))
            {
                skipped++;
                continue;
            }

            // The indexer overwrites, so when a USI appears on several rows the last row wins and
            // earlier ones are dropped without being counted as skipped.
            byUsi[usi] = new SuperFundCatalogRecord(
                Usi: usi,
                Abn: Clean(Field(fields, abnIndex)),
                Name: Clean(Field(fields, nameIndex)),
                ElectronicServiceAddress: Clean(Field(fields, esaIndex)),
                Bsb: Clean(Field(fields, bsbIndex)),
                AccountNumber: Clean(Field(fields, accountNumberIndex)),
                AccountName: Clean(Field(fields, accountNameIndex)),
                Status: Clean(Field(fields, statusIndex)));
        }

        // Error is null on success; SkippedLines excludes blank lines, which never reach the loop.
        return new FvsParseResult(byUsi.Values.ToList(), skipped, null);
    }

    /// <summary>
    /// Returns null both for an absent column and for a row shorter than the header, so ragged rows
    /// still parse.
    /// </summary>
    private static string? Field(List<string> fields, int index) =>
        index < 0 || index >= fields.Count ? null : fields[index];

    /// <summary>
    /// Whitespace-only cells become null so empty and missing values look the same to the
    /// catalogue.
    /// </summary>
    private static string? Clean(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    private static string NormaliseHeader(string header) =>
        new string(header.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();

    /// <summary>
    /// Alias order decides the match, not column order: if a header has both "name" and
    /// "productname", "productname" wins because it comes first in the alias list.
    /// </summary>
    private static int IndexOf(List<string> header, string[] aliases)
    {
        foreach (var alias in aliases)
        {
            var index = header.IndexOf(alias);
            if (index >= 0)
            {
                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// CRLF is folded to LF first so no stray carriage return stays on each line, and
    /// RemoveEmptyEntries drops blank lines, including a trailing newline.
    /// </summary>
    private static List<string> SplitLines(string content) =>
        [.. content.Replace("\r\n", "\n").Split('\n', StringSplitOptions.RemoveEmptyEntries)];

    /// <summary>Handles quoted fields with embedded commas and doubled quotes.</summary>
    private static List<string> ParseLine(string line)
    {
        // Scans one character at a time with an in-quotes flag; for example a,"b,c","d""e" yields
        // a, b,c and d"e.
        var fields = new List<string>();
        var current = new StringBuilder();
        var inQuotes = false;

        for (var i = 0; i < line.Length; i++)
        {
            var ch = line[i];
            if (inQuotes)
            {
                if (ch == '"')
                {
                    // A doubled quote inside quotes is a literal quote; the extra index step skips
                    // its second character.
                    if (i + 1 < line.Length && line[i + 1] == '"')
                    {
                        current.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    current.Append(ch);
                }
                continue;
            }

            // An opening quote is not kept, and quoting can begin anywhere in a field, not just at
            // its start.
            if (ch == '"')
            {
                inQuotes = true;
            }
            else if (ch == ',')
            {
                fields.Add(current.ToString());
                current.Clear();
            }
            else
            {
                current.Append(ch);
            }
        }

        // The last field has no trailing comma, so it is added here; a line ending in a comma thus
        // yields a final empty field.
        fields.Add(current.ToString());
        return fields;
    }
}
