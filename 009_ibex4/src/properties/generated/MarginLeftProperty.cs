/*
 * Declares margin-left on MarginWidthInherit, seeded with "0pt". The constructor passes width as
 * the percentage reference, and the name getters and id 83 are fixed.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.34.5 margin-left
    /// Inherited?:   no
    /// Percentages:  refer to width of containing block
    /// Media:        visual
    /// </summary>
    internal class MarginLeftProperty  : ibex4.properties.bases.MarginWidthInherit {

        public static string getPropertyName() 
        {
            return "margin-left";
        }


        public override int getId() 
        {
            return 83;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Seeds a zero length with an explicit unit, the same "0pt" that getDefault returns.
            // Change both together.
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
        
        
        /// <summary>
        /// Passes ePercentRefersTo.width. For example, 10% against a 500pt width would be 50pt.
        /// </summary>
        public MarginLeftProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
        {

        }
    }
}
