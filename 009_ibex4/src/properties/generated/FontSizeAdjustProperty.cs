/*
 * Declares font-size-adjust directly on Property, seeding the keyword "none" as a string under id
 * 69. This class does not parse the value as a number.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.9.5 font-size-adjust
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class FontSizeAdjustProperty  : Property {

        public static string getPropertyName() 
        {
            return "font-size-adjust";
        }


        public override int getId() 
        {
            return 69;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Matches the "none" in getDefault. Because getDefault never reads rc, it can be
            // called with a null context.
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
        
        
        public FontSizeAdjustProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
