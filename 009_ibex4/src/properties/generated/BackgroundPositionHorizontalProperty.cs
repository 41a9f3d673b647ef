/*
 * Declares background-position-horizontal, defaulting to "0%". The constructor tells the
 * BackgroundPositionHorizontal base that percentages refer to width, and the name and id 30 come
 * from fixed getters.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.31.5 background-position-horizontal
    /// Inherited?:   no
    /// Percentages:  width
    /// Media:        visual
    /// </summary>
    internal class BackgroundPositionHorizontalProperty  : ibex4.properties.bases.BackgroundPositionHorizontal {

        public static string getPropertyName() 
        {
            return "background-position-horizontal";
        }


        public override int getId() 
        {
            return 30;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // The "0%" default resolves to zero for any width, because zero percent of any
            // reference is zero. getDefault returns the same literal.
            setSpecified(rc, "0%");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "0%";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        /// <summary>
        /// Passes ePercentRefersTo.width to the base. For example, 25% against a 400pt width would
        /// be 100pt.
        /// </summary>
        public BackgroundPositionHorizontalProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
        {

        }
    }
}
