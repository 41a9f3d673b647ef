namespace ibex4.layout
{
    /// <summary>
    /// A FOCharacter that represents a line break (U+000A).
    /// </summary>
    internal class PCDATALineBreakPlacer : AbstractInlinePlacer
    {
        /// <summary>
        /// Uses the line-break behaviour, so placing this item always ends the current line.
        /// </summary>
        public PCDATALineBreakPlacer() : base(Behaviours.linebreak)
        {
        }
    }
}
