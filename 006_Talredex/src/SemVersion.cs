using System;

namespace Talredex;

public class SemVersion
{
    private readonly int major;

    private readonly int minor;

    private readonly int patch;

    private readonly string? label;

    public int Major => major;

    public int Minor => minor;

    public int Patch => patch;

    public string? Label => label;

    /// <summary>
    /// Each number must be zero or more; the label is not checked.
    /// </summary>
    public SemVersion(int major, int minor, int patch, string? label = null)
    {
        if (!SemVersion.IsValid(major)) throw new ArgumentException("Invalid value.", nameof(major));
        if (!SemVersion.IsValid(minor)) throw new ArgumentException("Invalid value.", nameof(minor));
        if (!SemVersion.IsValid(patch)) throw new ArgumentException("Invalid value.", nameof(patch));

        this.major = major;
        this.minor = minor;
        this.patch = patch;
        this.label = label;
    }

    public static bool IsValid(int candidate)
    {
        if (candidate < 0)
            return false;
        return true;
    }

    /// <summary>
    /// Attempts to parse the receiving string to determine if it is in a valid semantic version format.
    /// The method returns true if the string is null or empty, indicating no version needs to be specified.
    /// It also accepts strings like x.y or x.y.z with optional trailing data.
    /// </summary>
    /// <param name="candidate">The string to be checked for valid semantic version format.</param>
    /// <returns>
    /// True if the receiving string is empty or null, or if it matches a valid semantic version format. 
    /// False otherwise.
    /// </returns>
    public static bool TryParse(string? candidate, out SemVersion? v)
    {
        // Null or empty returns true with v null, so callers must check v as well as the result.
        v = null;
        if (string.IsNullOrEmpty(candidate)) return true; // no version is OK
        string[] parts = candidate.Split('.', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 2) return false; // less than two parts is not OK
        int major, minor;
        int patch = 0;
        string? label = null;
        if (!int.TryParse(parts[0], out major)) return false;
        if (!IsValid(major)) return false;
        if (!int.TryParse(parts[1], out minor)) return false;
        if (!IsValid(minor)) return false;
        // A two-part string such as "2.5" gives patch 0.
        if (parts.Length >= 3 && !int.TryParse(parts[2], out patch)) return false;
        if (!IsValid(patch)) return false;
        if (parts.Length == 4)
        {
            label = parts[3];
        }
        if (parts.Length > 4)
        {
            // Past four parts, the label is everything after the third dot, so "1.2.3.rc.1" gives
            // label "rc.1". Split drops empty entries, so input with doubled dots can shift this
            // offset.
            label = candidate.Substring(parts[0].Length + 1 + parts[1].Length + 1 + parts[2].Length + 1);
        }
        v = new SemVersion(major, minor, patch, label);
        return true;
    }

    /// <returns>
    /// If parsing succeeds, a SemVer object.
    /// If parsing fails, an ArgumentOutOfRangeException.
    /// </returns>
    public static SemVersion Parse(string? candidate)
    {
        // The null-forgiving return hides the case where an empty or null candidate gives null.
        if (SemVersion.TryParse(candidate, out SemVersion? v))
            return v!;
        throw new ArgumentOutOfRangeException();
    }

    public static SemVersion From(Version version)
    {
        // Version.Build is -1 when the version has only two parts, and the constructor then
        // throws.
        return new SemVersion(version.Major, version.Minor, version.Build);
    }

    public static implicit operator string(SemVersion v)
    {
        if (v == null) return null!;
        return v.ToString();
    }

    public override string ToString()
    {
        if (!string.IsNullOrWhiteSpace(label))
            return string.Format("{0}.{1}.{2}.{3}", [major, minor, patch, label]);
        return string.Format("{0}.{1}.{2}", [major, minor, patch]);
    }

    public override bool Equals(object? obj)
    {
        if (obj is not SemVersion v)
        {
            return base.Equals(obj);
        }
        return major == v.major && minor == v.minor && patch == v.patch && label == v.label;
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    /// <summary>
    /// Only major, minor and patch are compared; labels are ignored, and equal versions return
    /// false.
    /// </summary>
    public bool GreaterThan(SemVersion b)
    {
        if (major > b.major) return true;
        if (major == b.major && minor > b.minor) return true;
        if (major == b.major && minor == b.minor && patch > b.Patch) return true;
        return false;
    }
}
