/*
 * Declares border-start-color on ColorInherit with the id 38 and a name getter. Neither initialise
 * nor getDefault is declared, so ColorInherit decides the starting value.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.29.9 border-start-color
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BorderStartColorProperty  : ibex4.properties.bases.ColorInherit {

        public static string getPropertyName() 
        {
            return "border-start-color";
        }


        public override int getId() 
        {
            return 38;
        }


        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BorderStartColorProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
