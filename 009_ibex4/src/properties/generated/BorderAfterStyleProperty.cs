/*
 * Declares border-after-style on ValidatingBorderStyleProperty. setSpecified seeds each instance
 * with "none", and getDefault returns the same keyword without touching rc.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.29.4 border-after-style
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BorderAfterStyleProperty  : ibex4.properties.bases.ValidatingBorderStyleProperty {

        public static string getPropertyName() 
        {
            return "border-after-style";
        }


        public override int getId() 
        {
            return 36;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // When the default changes, update getDefault as well so the seeded value and the
            // reported default never disagree.
            setSpecified(rc, "none");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "none";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BorderAfterStyleProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
