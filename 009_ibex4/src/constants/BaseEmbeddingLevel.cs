namespace ibex4.constants
{
	/// <summary>
	/// The base direction of a paragraph handed to the shaping plug-in.
	/// </summary>
	internal enum BaseEmbeddingLevel
	{
		LEFT_TO_RIGHT, RIGHT_TO_LEFT
	}
}
