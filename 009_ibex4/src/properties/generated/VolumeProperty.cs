/*
 * Declares the volume property directly on Property with a name and the id 25. There is no
 * initialise override and no getDefault, so any starting value comes from Property.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.15.8 volume
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        aural
    /// </summary>
    internal class VolumeProperty  : Property {

        public static string getPropertyName() 
        {
            return "volume";
        }


        public override int getId() 
        {
            return 25;
        }


        public override string getName() 
        {
            return getPropertyName();
        }


        public VolumeProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
