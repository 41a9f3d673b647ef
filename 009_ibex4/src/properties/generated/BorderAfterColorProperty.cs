/*
 * Declares border-after-color on ColorInherit with only a name and the id 35. It declares neither
 * initialise nor getDefault, so any starting value comes from ColorInherit.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.29.6 border-after-color
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BorderAfterColorProperty  : ibex4.properties.bases.ColorInherit {

        public static string getPropertyName() 
        {
            return "border-after-color";
        }


        public override int getId() 
        {
            return 35;
        }


        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BorderAfterColorProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
