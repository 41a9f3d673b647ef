/*
 * Lets a length-percentage accept auto, and decides whether a percentage inside a
 * block-progression dimension acts as auto. Such a percentage is auto unless its nearest
 * area-creating ancestor gives it a definite base or has a span that is not auto.
 */
using ibex4.renderer;
using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.regions;
using ibex4.formattingobjects;
using ibex4.constants;
namespace ibex4.properties.bases
{
    
    abstract class LengthPercentageAutoInherit : LengthPercentage
    {
        /// <summary>
        /// Set by the block-progression range constructor on its three components. Percentage
        /// components flagged this way get the ancestor checks below.
        /// </summary>
        public bool subcomponent_of_bpd;
        public LengthPercentageAutoInherit(FRenderingContext rc) : base(rc)
        {
        }

        public LengthPercentageAutoInherit(FRenderingContext rc, ePercentRefersTo refers) : base(rc)
        {
            setRefersTo(refers);
        }
        protected override bool getAllowAuto()
        {
            return true;
        }
        public override bool getIsAuto(ObjectWithAttributes container)
        {
           if(!subcomponent_of_bpd)
           {
                return base.getIsAuto(container);
           }
           // Values that are not percentages, and unflagged properties, use the base auto test.
           if(_type != EPropertyType.percentage)
           {
                return base.getIsAuto(container);
           }
           ObjectWithAttributes ancestor= getParentWhichCreatesAreas(container);
           if(ancestor == null)
           {
                return base.getIsAuto(container);
           }
           if(ancestor is FORegion)
           {
                return base.getIsAuto(container);
           }
           if(ancestor is SubRegion)
           {
                return base.getIsAuto(container);
           }
           // A normal-flow area inside a span area inside the main reference area gives the
           // percentage a definite base, so it is not auto.
           if(ancestor is NormalFlowReferenceArea && ancestor.getParent() is FSpanReferenceArea && ancestor.getParent().getParent() is MainReferenceArea)
           {
                return false;
           }
           // If the ancestor sets span itself, the percentage is auto exactly when that span's
           // optimum is auto.
           if(ancestor.GetHasPropertyNotInherited(Ids.SPAN))
           {
                 Property span= ancestor.get(Ids.SPAN);
                 if(span.get(Ids.OPTIMUM).getIsAuto(ancestor))
                 {
                    return true;
                 }
               
                 return false;
           }
           // Any other ancestor leaves the percentage auto.
           return true;
        }
    }
}
