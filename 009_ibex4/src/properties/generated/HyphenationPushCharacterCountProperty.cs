/*
 * Declares hyphenation-push-character-count directly on Property under id 78. The count is seeded
 * as the string "2" rather than an integer, and getDefault returns the same text without reading
 * rc.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.33.5 hyphenation-push-character-count
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class HyphenationPushCharacterCountProperty  : Property {

        public static string getPropertyName() 
        {
            return "hyphenation-push-character-count";
        }


        public override int getId() 
        {
            return 78;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Stores the digit as text, and this class does no numeric parsing. The matching
            // getDefault literal must change with it, as in
            // HyphenationRemainCharacterCountProperty, which uses the same "2".
            setSpecified(rc, "2");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "2";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public HyphenationPushCharacterCountProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
