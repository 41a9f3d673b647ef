/*
 * Declares font-size on the FontSize base, seeding "medium" and passing font_size as the
 * percentage reference. CalculatedFontSizeProperty is built the same way under another name, with
 * id 67 instead of 66.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.9.4 font-size
    /// Inherited?:   yes
    /// Percentages:  refer to parent element's font size
    /// Media:        visual, audio
    /// </summary>
    internal class FontSizeProperty  : ibex4.properties.bases.FontSize {

        public static string getPropertyName() 
        {
            return "font-size";
        }


        public override int getId() 
        {
            return 66;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Shares the "medium" literal with getDefault. Keep the two equal when editing.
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
        /// Passes font_size as the percentage reference. For example, 200% of a 10pt reference font
        /// size would give 20pt.
        /// </summary>
        public FontSizeProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.font_size)
        {

        }
    }
}
