using System;

using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     This class contains names of Type 1 fonts that are built into the PDF 
    ///     specification and are therefore always available.
    /// </summary>
    internal class Type1FontNames
    {
	    /// <summary>
	    /// Font names are lowercase, so a requested name must be lowercased before it is compared
	    /// with these.
	    /// </summary>
	    public static readonly string COURIER = "courier";
	    public static readonly string COURIERB = "courier-bold";
	    public static readonly string COURIERI = "courier-italic";
	    public static readonly string COURIERBI = "courier-bold-italic";
	    public static readonly string HELV = "helvetica";
	    public static readonly string HELVB = "helvetica-bold";
	    public static readonly string HELVI = "helvetica-italic";
	    public static readonly string HELVBI = "helvetica-bold-italic";
	    /// <summary>
	    /// The Times family is named "times" rather than its full name.
	    /// </summary>
	    public static readonly string TIMES = "times";
	    public static readonly string TIMESB = "times-bold";
	    public static readonly string TIMESI = "times-italic";
	    public static readonly string TIMESBI = "times-bold-italic";
	    /// <summary>
	    /// Symbol and ZapfDingbats have no bold or italic forms.
	    /// </summary>
	    public static readonly string ZAPF = "zapfdingbats";
	    public static readonly string SYMBOL = "symbol";
    }
}
