/*
 * Declares font-selection-strategy as a string property that starts at "auto". getName forwards to
 * the static getPropertyName, so lookups by type and by instance return the same name.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// font-selection-strategy
    /// </summary>
    internal class FontSelectionStrategyProperty  : StringProperty {

        public static string getPropertyName() 
        {
            return "font-selection-strategy";
        }


        public override int getId() 
        {
            return 65;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Uses the same "auto" literal that getDefault returns. getDefault ignores rc, so it
            // works with a null context.
            setSpecified(rc, "auto");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "auto";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public FontSelectionStrategyProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
