using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.33.1 hyphenation-ladder-count
    /// Inherited?:   yes
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class HyphenationLadderCountProperty  : Property {

        public static string getPropertyName() 
        {
            return "hyphenation-ladder-count";
        }


        /// <summary>
        /// Id 80 must stay unique across property classes; this run numbers properties one after
        /// another.
        /// </summary>
        public override int getId() 
        {
            return 80;
        }


        /// <summary>
        /// Seeds the "no-limit" keyword, the same literal getDefault returns; change both together.
        /// </summary>
        public override void initialise(FRenderingContext rc) 
        {
            setSpecified(rc, "no-limit");
        }


        /// <summary>
        /// Static, so the default can be read without an instance; it must match what initialise
        /// sets.
        /// </summary>
        public static string getDefault(FRenderingContext rc) 
        {
            return "no-limit";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public HyphenationLadderCountProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
