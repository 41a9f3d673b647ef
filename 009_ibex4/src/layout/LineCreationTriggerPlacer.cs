namespace ibex4.layout
{
    /// <summary>
    /// A LineCreationTrigger is a marker with no width or height that 
    /// creates a just-in-time line when placed.
    /// It can be used to push a pending leader aligned to the end of the line.
    /// </summary>
    internal class LineCreationTriggerPlacer : AbstractInlinePlacer
    {
        /// <summary>
        /// Uses the line-break behaviour, so placing it terminates the line. That termination is
        /// what creates the line just in time.
        /// </summary>
        public LineCreationTriggerPlacer() : base(Behaviours.linebreak)
        {
        }
    }
}
