namespace Talredex;

public static class DecimalFix {
    /// <summary>
    /// Normalizes a decimal towards integer representation. e.g. 10.0000000 -> 10
    /// </summary>
    public static decimal Normalize(this decimal value) {
        // Dividing by one with 28 zero decimals drops trailing zeros from the scale, so
        // 10.0000000m becomes 10m.
        return value / 1.0000000000000000000000000000m;
    }
}
