/*
 * Declares border-right-color on ColorInherit with id 53 and a name getter. With no initialise
 * override and no getDefault here, the starting value rests on ColorInherit.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.32.6 border-right-color
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BorderRightColorProperty  : ibex4.properties.bases.ColorInherit {

        public static string getPropertyName() 
        {
            return "border-right-color";
        }


        public override int getId() 
        {
            return 53;
        }


        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BorderRightColorProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
