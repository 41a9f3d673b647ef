namespace ibex4.layout
{
    /// <summary>
    /// A FOCharacter that represents a word break (U+200B).
    /// </summary>
    internal class PCDATAWordBreakPlacer : AbstractInlinePlacer
    {
        /// <summary>
        /// Used for both zero-width spaces and word breaks.
        /// </summary>
        public PCDATAWordBreakPlacer() : base(Behaviours.wordbreak)
        {
        }
    }
}
