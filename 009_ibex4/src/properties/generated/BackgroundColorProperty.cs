/*
 * Declares background-color on ColorTransparentInherit. Both the seeded value and the default are
 * read from the ColorInherit.TRANSPARENT constant rather than written as a literal, so the two
 * stay equal whatever that constant holds. getName forwards to the static getter.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.31.7 background-color
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BackgroundColorProperty  : ibex4.properties.bases.ColorTransparentInherit {

        public static string getPropertyName() 
        {
            return "background-color";
        }


        public override int getId() 
        {
            return 27;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // initialise and getDefault both name ColorInherit.TRANSPARENT, so a change to that
            // constant moves the default in one place.
            setSpecified(rc, ibex4.properties.bases.ColorInherit.TRANSPARENT);
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return ibex4.properties.bases.ColorInherit.TRANSPARENT;
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BackgroundColorProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
