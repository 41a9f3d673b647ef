namespace ibex4.layout
{
    /// <summary>
    /// A FOCharacter that represents a Control Code, such as start or end bidi override.
    /// </summary>
    internal class BidiControlCodePlacer : AbstractInlinePlacer
    {
        /// <summary>
        /// Placed with the bidi control code behaviour, which is never collapsed.
        /// </summary>
        public BidiControlCodePlacer() : base(Behaviours.bidi_control_code)
        {
        }
    }
}
