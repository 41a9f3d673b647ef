/*
 * Declares padding-left on the LengthPercentage base under id 62. It seeds "0pt", and the
 * constructor supplies only rc, with no percentage reference.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.30.5 padding-left
    /// Inherited?:   no
    /// Percentages:  refer to width of containing block
    /// Media:        visual
    /// </summary>
    internal class PaddingLeftProperty  : ibex4.properties.bases.LengthPercentage {

        public static string getPropertyName() 
        {
            return "padding-left";
        }


        public override int getId() 
        {
            return 62;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Matches getDefault's literal. getDefault ignores rc, so a null context is fine
            // there.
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
        
        
        public PaddingLeftProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
