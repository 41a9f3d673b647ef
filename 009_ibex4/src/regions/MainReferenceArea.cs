namespace ibex4.regions
{
	using ibex4.renderer;

	/// <summary>
	/// The main area of a region, holding its spans with no behaviour beyond SubRegion.
	/// </summary>
	internal class MainReferenceArea : SubRegion
	{
        public MainReferenceArea(FRenderingContext rc)
            : base(rc)
		{
		}
	}
}
