/*
 * Declares font-style as a string property under id 70. New instances start at the keyword
 * "normal", and getName forwards to the static getPropertyName so both lookups agree.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.9.1 font-style
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class FontStyleProperty  : StringProperty {

        public static string getPropertyName() 
        {
            return "font-style";
        }


        public override int getId() 
        {
            return 70;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Seeds "normal", which getDefault also returns. getDefault ignores rc, so a null
            // context is accepted there.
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
        
        
        public FontStyleProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
