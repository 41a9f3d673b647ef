/*
 * Declares calculated-font-size on the FontSize base, seeded with "medium" and resolving
 * percentages against font_size. It repeats FontSizeProperty's setup under its own name and the id
 * 67.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// calculated-font-size
    /// </summary>
    internal class CalculatedFontSizeProperty  : ibex4.properties.bases.FontSize {

        public static string getPropertyName() 
        {
            return "calculated-font-size";
        }


        public override int getId() 
        {
            return 67;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Uses the same "medium" literal as getDefault and as FontSizeProperty, so both
            // font-size classes start from the same keyword.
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
        
        
        /// <summary>
        /// Passes font_size as the percentage reference. For example, 150% of a 12pt font size
        /// would be 18pt.
        /// </summary>
        public CalculatedFontSizeProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.font_size)
        {

        }
    }
}
