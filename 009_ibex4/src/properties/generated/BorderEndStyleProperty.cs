/*
 * Declares border-end-style on ValidatingBorderStyleProperty. setSpecified seeds instances with
 * "none", and getName forwards to the static getPropertyName so both lookups report one string.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.29.10 border-end-style
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BorderEndStyleProperty  : ibex4.properties.bases.ValidatingBorderStyleProperty {

        public static string getPropertyName() 
        {
            return "border-end-style";
        }


        public override int getId() 
        {
            return 42;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Seeds "none", the literal getDefault returns. Keep the two identical when editing.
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
        
        
        public BorderEndStyleProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
