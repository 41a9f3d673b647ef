/*
 * Declares padding-after on LengthPercentageConditionalProperty, seeded with "0pt". Unlike the
 * margin and background-position classes, its constructor passes only rc and names no percentage
 * reference.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.30.2 padding-after
    /// Inherited?:   no
    /// Percentages:  refer to inline-progression-dimension of containing element
    /// Media:        visual
    /// </summary>
    internal class PaddingAfterProperty  : ibex4.properties.compound.LengthPercentageConditionalProperty {

        public static string getPropertyName() 
        {
            return "padding-after";
        }


        public override int getId() 
        {
            return 57;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Uses the same "0pt" literal as getDefault. getDefault ignores rc, so it accepts a
            // null context.
            setSpecified(rc, "0pt");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "0pt";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public PaddingAfterProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
