/*
 * Declares border-end-color on ColorInherit with id 41 and a name getter. It has no initialise
 * override or getDefault, so the starting value comes from ColorInherit.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.29.12 border-end-color
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BorderEndColorProperty  : ibex4.properties.bases.ColorInherit {

        public static string getPropertyName() 
        {
            return "border-end-color";
        }


        public override int getId() 
        {
            return 41;
        }


        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BorderEndColorProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
