namespace ibex4.constants
{
	/// <summary>
	/// Trait values passed to the footnote layout: footnotes whose anchors are positioned within
	/// a block container, which cannot be split.
	/// </summary>
	internal enum ETraitValue
	{
		position_anchored_within_block_container_footnotes_cannot_split
	}
}
