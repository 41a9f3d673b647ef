/*
 * Declares background-repeat as a string property that starts at "repeat". The static
 * getPropertyName serves lookups that have no instance, and getName returns the same string for an
 * instance.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.31.3 background-repeat
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BackgroundRepeatProperty  : StringProperty {

        public static string getPropertyName() 
        {
            return "background-repeat";
        }


        public override int getId() 
        {
            return 29;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Uses the same literal as getDefault, so keep the two in step when changing the
            // default.
            setSpecified(rc, "repeat");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "repeat";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BackgroundRepeatProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
