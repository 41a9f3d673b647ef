/*
 * Declares voice-family directly on Property with only a name getter and the id 24. No initialise
 * or getDefault is declared here, so Property governs its starting value.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.15.5 voice-family
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        aural
    /// </summary>
    internal class VoiceFamilyProperty  : Property {

        public static string getPropertyName() 
        {
            return "voice-family";
        }


        public override int getId() 
        {
            return 24;
        }


        public override string getName() 
        {
            return getPropertyName();
        }


        public VoiceFamilyProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
