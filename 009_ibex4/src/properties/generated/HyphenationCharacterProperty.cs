/*
 * Declares hyphenation-character as a string property under id 77. Each instance is seeded with a
 * string made of a single space, and getDefault returns that same one-character string.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.33.4 hyphenation-character
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class HyphenationCharacterProperty  : StringProperty {

        public static string getPropertyName() 
        {
            return "hyphenation-character";
        }


        public override int getId() 
        {
            return 77;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // The literal is one space character, not an empty string. getDefault must hold the
            // identical value for the seeded value and the default to agree.
            setSpecified(rc, " ");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return " ";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public HyphenationCharacterProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
