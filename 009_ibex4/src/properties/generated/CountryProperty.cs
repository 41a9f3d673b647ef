/*
 * Declares the country property directly on Property with only a name and the id 73. No initialise
 * override and no getDefault appear here, so any starting value comes from Property.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.36.1 country
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        all
    /// </summary>
    internal class CountryProperty  : Property {

        public static string getPropertyName() 
        {
            return "country";
        }


        public override int getId() 
        {
            return 73;
        }


        public override string getName() 
        {
            return getPropertyName();
        }


        public CountryProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
