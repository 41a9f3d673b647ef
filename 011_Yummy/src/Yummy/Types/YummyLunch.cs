namespace Yummy.Types;

// represents an amount of time denoting a lunch break.
// good for average calculations of lunch breaks over a set of workers etc...
public class YummyLunch
{
    /// <summary>
    /// The value is held in hours.
    /// </summary>
    private readonly float value;

    public YummyLunch(float value)
    {
        if (!IsValid(value))
        {
            throw new ArgumentException("Invalid lunch value.", nameof(value));
        }

        this.value = value;
    }

    public static bool IsValid(float candidate)
    {
        if (candidate < 0)
        {
            return false;
        }

        // Values of two weeks or more (336 hours) throw instead of returning false.
        if (candidate >= 24 * 14)
        {
            throw new ArgumentOutOfRangeException("what are you doing? take smaller breaks");
        }

        return true;
    }

    public static bool TryParse(string candidate, out YummyLunch lunch)
    {
        lunch = null;

        if (!TryParse(candidate, out float lunchHours))
        {
            return false;
        }

        lunch = new YummyLunch(lunchHours);
        return true;
    }

    /// <summary>
    /// Parses either hours or minutes. Values of 5 or more are read as minutes, so "30" becomes 0.5
    /// h while "4" stays 4 h. A break of 5 hours or more cannot be entered in hours.
    /// </summary>
    public static bool TryParse(string candidate, out float lunch)
    {
        lunch = 0;

        // float.TryParse uses the current culture, so the decimal separator depends on the
        // machine's settings.
        if (!float.TryParse(candidate, out float lunchValue))
        {
            return false;
        }

        if (lunchValue < 0)
        {
            return false; // no negative lunches ! never goes back in time
        }

        // if value is more than 5 then there's a strong chance
        // that it's in minutes, so let's translate that into hours... A.I. eh?
        if (lunchValue >= 5)
        {
            lunchValue /= 60.0f;
        }

        lunch = lunchValue;
        return true;
    }

    public int Minutes
    {
        // Truncates toward zero. Float rounding can lose a minute; for example, 0.1 h may give 5
        // rather than 6.
        get { return (int)(this.value * 60.0f); }
    }

    public float Hours
    {
        get { return this.value; }
    }

    /// <summary>
    /// For an even count this returns the upper of the two middle values, not their average. For
    /// example, 1, 2, 3, 4 gives 3. An empty or null input gives 0.
    /// </summary>
    public static float GetMedian(IEnumerable<float> values)
    {
        if (values == null || !values.Any())
            return 0f;

        var sortedValues = values.OrderBy(v => v).ToList();
        int size = sortedValues.Count();
        int midpoint = size / 2;
        return sortedValues.Skip(midpoint).First();
    }

    /// <summary>
    /// Converting to int gives minutes, while converting to float gives hours. Mixing the two
    /// silently changes the unit.
    /// </summary>
    public static implicit operator int(YummyLunch arg)
    {
        return arg.Minutes;
    }

    public static implicit operator float(YummyLunch arg)
    {
        return arg.Hours;
    }

    public override string ToString()
    {
        return this.value.ToString();
    }

    public override bool Equals(object obj)
    {
        // If parameter is null return false.
        if (!(obj is YummyLunch lunch))
        {
            return base.Equals(obj);
        }

        // Return true if the fields match:
        return object.Equals(this.value, lunch.value);
    }

    public override int GetHashCode()
    {
        return this.value.GetHashCode();
    }
}
