/*
 * Declares font-stretch directly on Property, with the id 68. Each instance is seeded with the
 * keyword "normal", and getDefault returns that same string without reading rc.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.9.6 font-stretch
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class FontStretchProperty  : Property {

        public static string getPropertyName() 
        {
            return "font-stretch";
        }


        public override int getId() 
        {
            return 68;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Uses the same literal as getDefault. If only one is changed, the seeded value and
            // the default differ.
            setSpecified(rc, "normal");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "normal";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public FontStretchProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
