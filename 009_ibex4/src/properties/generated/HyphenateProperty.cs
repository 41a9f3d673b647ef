/*
 * Declares hyphenate directly on Property under id 76. It seeds the string "true" rather than a
 * bool, and getDefault returns the same string independent of rc.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.33.3 hyphenate
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class HyphenateProperty  : Property {

        public static string getPropertyName() 
        {
            return "hyphenate";
        }


        public override int getId() 
        {
            return 76;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // The value is a four-letter string, not a boolean. Any code reading it gets text that
            // must match this literal, so change getDefault along with it.
            setSpecified(rc, "true");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "true";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public HyphenateProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
