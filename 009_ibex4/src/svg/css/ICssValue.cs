namespace ibex4.svg.css
{
    /// <summary>
    /// What a CSS block can hold: declarations and nested statements.
    /// </summary>
    internal interface ICssValue
    {
    }
}
