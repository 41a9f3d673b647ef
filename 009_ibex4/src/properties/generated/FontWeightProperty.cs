/*
 * Declares font-weight as a string property under id 72. It seeds the keyword "normal" as a string
 * rather than a numeric weight, and no conversion happens in this class.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.9.2 font-weight
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual, braille
    /// </summary>
    internal class FontWeightProperty  : StringProperty {

        public static string getPropertyName() 
        {
            return "font-weight";
        }


        public override int getId() 
        {
            return 72;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Uses the same literal as getDefault. getDefault never reads rc, so it works with
            // null.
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
        
        
        public FontWeightProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
