namespace ibex4.svg
{
    /// <summary>
    /// Whether coordinates are absolute or relative to the current point.
    /// </summary>
    enum MoveType { Absolute, Relative };

}
