namespace ibex4.layout
{
    /// <summary>
    /// A single UCS character.
    /// </summary>
    internal class FOCharacterPlacer : PCDATAPlacer
    {
        /// <summary>
        /// Reuses the word splitting of PCDATAPlacer, but with the character behaviour.
        /// </summary>
        public FOCharacterPlacer()
        {
            behaviour = Behaviours.focharacter;
        }
    }
}
