/*
 * Declares background-attachment as a string property. The static and instance name getters return
 * one shared string, getId reports the fixed number 26, and new instances are seeded with the
 * keyword "scroll".
 */
using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.31.2 background-attachment
    /// Inherited?:   no
    /// Percentages:  N/A
    /// Media:        visual
    /// </summary>
    internal class BackgroundAttachmentProperty  : StringProperty {

        public static string getPropertyName() 
        {
            return "background-attachment";
        }


        public override int getId() 
        {
            return 26;
        }


        public override void initialise(FRenderingContext rc) 
        {
            // Seeds the same "scroll" literal that getDefault returns. If only one of them is
            // edited, an initialised value no longer matches the reported default.
            setSpecified(rc, "scroll");
        }


        public static string getDefault(FRenderingContext rc) 
        {
            return "scroll";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        public BackgroundAttachmentProperty(FRenderingContext rc) : base(rc)
        {

        }
    }
}
