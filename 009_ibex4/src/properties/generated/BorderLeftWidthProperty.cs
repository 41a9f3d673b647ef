/*
 * Declares border-left-width on BorderWidthLengthConditionalProperty, seeding the keyword
 * "medium". The keyword stays a string in this class, and no length is produced here.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.32.2 border-left-width
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BorderLeftWidthProperty  : ibex4.properties.compound.BorderWidthLengthConditionalProperty {

        public static string getPropertyName() 
        {
            return "border-left-width";
        }


        public override int getId() 
        {
            return 52;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Keep this literal equal to getDefault's. getDefault ignores rc, so it works with a
            // null context.
            setSpecified(rc, "medium");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "medium";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BorderLeftWidthProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
