/*
 * Declares background-position-vertical, mirroring the horizontal property. It defaults to "0%"
 * and passes height as the percentage reference to its BackgroundPositionVertical base, under the
 * name shown and id 31.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.31.6 background-position-vertical
    /// Inherited?:   no
    /// Percentages:  height
    /// Media:        visual
    /// </summary>
    internal class BackgroundPositionVerticalProperty  : ibex4.properties.bases.BackgroundPositionVertical {

        public static string getPropertyName() 
        {
            return "background-position-vertical";
        }


        public override int getId() 
        {
            return 31;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Seeds "0%", which yields zero whatever height it is measured against. getDefault
            // must return the same literal.
            setSpecified(rc, "0%");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "0%";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        /// <summary>
        /// Passes ePercentRefersTo.height. For example, 50% of a 300pt height would be 150pt.
        /// </summary>
        public BackgroundPositionVerticalProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.height)
        {

        }
    }
}
