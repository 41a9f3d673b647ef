/*
 * Declares border-right-style on ValidatingBorderStyleProperty. New instances are seeded with the
 * keyword "none", and getName forwards to the static getPropertyName so both lookups agree.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.32.4 border-right-style
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BorderRightStyleProperty  : ibex4.properties.bases.ValidatingBorderStyleProperty {

        public static string getPropertyName() 
        {
            return "border-right-style";
        }


        public override int getId() 
        {
            return 54;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Seeds "none", the literal getDefault also returns. The two must be changed together.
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
        
        
        public BorderRightStyleProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
