/*
 * Declares font-family as a string property whose default is not a fixed literal. It is read from
 * rc.Settings.DefaultFontFamily, so the default varies with the rendering context passed in.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.9.7 font-family
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual, audio
    /// </summary>
    internal class FontFamilyProperty  : StringProperty {

        public static string getPropertyName() 
        {
            return "font-family";
        }


        public override int getId() 
        {
            return 64;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Dereferences rc, so a null context throws a NullReferenceException here, unlike the
            // literal defaults in the other properties. getDefault performs the same read.
            setSpecified(rc, rc.Settings.DefaultFontFamily);
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return rc.Settings.DefaultFontFamily;
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public FontFamilyProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
