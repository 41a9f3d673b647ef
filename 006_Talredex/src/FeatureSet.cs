/*
 * Parses a comma-separated feature list into five flags, ignoring case, and writes the flags back
 * out in the same form. A fixed default applies when no list is given.
 */
using System.Text;

namespace Talredex;
/// <summary>
/// Represents a collection of boolean feature flags that can be used to enable or disable specific features in
/// an application.
/// </summary>
public record FeatureSet(
    bool Boss,
    bool Workers,
    bool Payroll,
    bool Contractor,
    bool Assets)
{

    public static FeatureSet CreateDefault()
    {
        // The default turns on Boss, Workers and Payroll only.
        return new FeatureSet(true, true, true, false, false);
    }

    public static FeatureSet FromFeatures(string? features)
    {
        // Only null gets the defaults; an empty string splits into no entries and so sets every
        // flag to false.
        if (features == null) return CreateDefault();
        return FromFeatures(features.ToLower().Split(',', StringSplitOptions.RemoveEmptyEntries));
    }

    private static FeatureSet FromFeatures(string[] features)
    {
        if (features == null) throw new ArgumentNullException(nameof(features));
        // A flag is set only when a whole entry matches exactly, so " workers" after a comma and
        // space doesn't match, and unknown names are ignored.
        return new FeatureSet(
            Boss: features.Contains("boss"),
            Workers: features.Contains("workers"),
            Payroll: features.Contains("payroll"),
            Contractor: features.Contains("contractor"),
            Assets: features.Contains("assets")
        );
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        if (Boss)
            builder.Append("boss").Append(',');
        if (Workers)
            builder.Append("workers,");
        if (Payroll)
            builder.Append("payroll,");
        if (Contractor)
            builder.Append("contractor,");
        if (Assets)
            builder.Append("assets,");
        // The result ends with a comma, e.g. "boss,payroll,", and FromFeatures drops that empty
        // last entry when it reads it back.
        return builder.ToString();
    }
}
