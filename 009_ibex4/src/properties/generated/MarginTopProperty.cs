using FRenderingContext = ibex4.renderer.FRenderingContext;
namespace ibex4.properties.generated {
    /// <summary>
    /// 7.34.7 margin-top
    /// Inherited?:   no
    /// Percentages:  refer to width of containing block
    /// Media:        visual
    /// </summary>
    internal class MarginTopProperty  : ibex4.properties.bases.MarginWidthInherit {

        public static string getPropertyName() 
        {
            return "margin-top";
        }


        /// <summary>
        /// Id 81 must stay unique across property classes; this run numbers properties one after
        /// another.
        /// </summary>
        public override int getId() 
        {
            return 81;
        }


        /// <summary>
        /// The default "0pt" is absolute, so the percentage reference does not affect it.
        /// </summary>
        public override void initialise(FRenderingContext rc) 
        {
            setSpecified(rc, "0pt");
        }


        /// <summary>
        /// Static, so the default can be read without an instance; it must match what initialise
        /// sets.
        /// </summary>
        public static string getDefault(FRenderingContext rc) 
        {
            return "0pt";
        }
    
    
        public override string getName() 
        {
            return getPropertyName();
        }
        
        
        /// <summary>
        /// Percentages resolve against width here; for example, 10% of a 500pt width gives 50pt.
        /// </summary>
        public MarginTopProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
        {

        }
    }
}
