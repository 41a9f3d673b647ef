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
                // Main and region-before use the parent width; region-after and region-start use
                // the parent height. Any other region, or a non-region container, gets a length
                // that only has its units set.
                switch (rt)
                {
                    case (ERegionType.Body):
                    case (ERegionType.Before):
                        {
                            len = getPercentageOfWidthOfParent(container);
                            break;
                        }
                    case (ERegionType.After):
                    case (ERegionType.Start):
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
