using ibex4.renderer;
using ibex4.logical;
using ibex4.regions;
using ibex4.constants;
namespace ibex4.properties.bases
{
    /// <summary>
    /// Extent percentages depend on the region type.
    /// </summary>
    abstract class HandCodedExtentProperty : LengthPercentageInherit
    {
        public HandCodedExtentProperty(FRenderingContext rc) : base(rc)
        {
        }
        public override Len getPercentageOf(ObjectWithAttributes container)
        {
            Len len=new Len();
            len.units=eUnits.MPS;
            if (container is FORegion o_r)
            {
                ERegionType rt = o_r.getType();
                // Main, region-start and region-end use the parent width; region-before and
                // region-after use the parent height. Any other region, or a non-region container,
                // gets a length that only has its units set.
                switch (rt)
                {
                    case (ERegionType.Body):
                    case (ERegionType.Start):
                    case (ERegionType.End):
                        {
                            len = getPercentageOfWidthOfParent(container);
                            break;
                        }
                    case (ERegionType.After):
                    case (ERegionType.Before):
                        {
                            len = getPercentageOfHeightOfParent(container);
                            break;
                        }
                }
            }
            return len;
        }
    }
}
