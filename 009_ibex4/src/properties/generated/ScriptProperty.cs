/*
 * Declares the script property directly on Property with a name and the id 75. It overrides no
 * initialise and declares no getDefault, so any starting value comes from Property.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.36.3 script
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        all
    /// </summary>
    internal class ScriptProperty  : Property {

        public static string getPropertyName() 
        {
            return "script";
        }


        public override int getId() 
        {
            return 75;
        }


        public override string getName() 
        {
            return getPropertyName();
        }


        public ScriptProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
