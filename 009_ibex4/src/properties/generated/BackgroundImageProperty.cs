/*
 * Declares background-image on UriNoneInherit. Each instance starts at the keyword "none", and the
 * instance getName forwards to the static getPropertyName so both lookups agree.
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.31.1 background-image
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BackgroundImageProperty  : ibex4.properties.bases.UriNoneInherit {

        public static string getPropertyName() 
        {
            return "background-image";
        }


        public override int getId() 
        {
            return 28;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Seeds "none", the same literal getDefault returns. getDefault ignores rc, so callers
            // may pass a null context to it.
            setSpecified(rc, "none");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "none";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BackgroundImageProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
