/*
 * Declares the language property directly on Property with a name and the id 74. No initialise
 * override or getDefault is declared here, so any starting value comes from Property.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.36.2 language
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        all
    /// </summary>
    internal class LanguageProperty  : Property {

        public static string getPropertyName() 
        {
            return "language";
        }


        public override int getId() 
        {
            return 74;
        }


        public override string getName() 
        {
            return getPropertyName();
        }


        public LanguageProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
