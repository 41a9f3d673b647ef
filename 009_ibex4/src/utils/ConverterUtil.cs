/*
 * Holds unit conversion factors centred on millipoints, a thousandth of a point, with pixels taken
 * at 96 per inch.
 */
namespace ibex4.utils;

class ConverterUtil
{
    public const int PTS_TO_MPS = 1000; //Millipoints are "internal" units
	public const float PTS_TO_MPSf = 1000f; //Millipoints are "internal" units
	public const float PIXELS_PER_INCH = 96f;
	/// <summary>
	/// 72000 millipoints per inch divided by 96 pixels per inch gives 750 millipoints per pixel.
	/// </summary>
	public const float PX_TO_MPS = 72000 / PIXELS_PER_INCH; //750 for 96dpi screens
	public const float PX_TO_MPSf = 72000 / PIXELS_PER_INCH; //750 for 96dpi screens
	public const float PTS_TO_PX = PIXELS_PER_INCH / 72; //1.333 for 96dpi screens
	/// <summary>
	/// Reciprocal of 750, so one millipoint is about 0.00133 pixels.
	/// </summary>
	public const float MPS_TO_PX = 1/PX_TO_MPS;
	public const int PC_TO_MPS = 12000;
	public const int PC_TO_PT = 12;
	public const float PT_TO_PC = (float)1 / (float)12;
	public const float PC_TO_MPSf = 12000;
	public const float MPS_TO_TWIPSf = (float)1 / (float)50;
	public const float PTS_TO_CMf = (float)2.54 / (float)72;
	public const int INCHES_TO_MPS = 72000;
	public const float IN_TO_CMf = (float)2.54;
	public const float IN_TO_PTSf = (float)72;
	public const int IN_TO_PTS = 72;
	public const float PTS_TO_IN = (float)1 / (float)72;
	public const float MM_TO_PTS = 2.834467f;
	public const float MM_TO_MPS = MM_TO_PTS * PTS_TO_MPS;
	public const float CM_TO_MPS = MM_TO_MPS * 10f;
	public const float CM_TO_PTS = MM_TO_PTS * 10f;
	public const float MPS_TO_CM = (float)1 / (CM_TO_PTS * (float)1000);
	public const float MPS_TO_PTS = (float)1 / (float)1000;
	public const float MM_TO_MPSf = MM_TO_PTS * PTS_TO_MPS;
	
	public static int mmToMps(int mm)
	{
		// Multiplies, then the cast truncates toward zero, so 10 mm gives about 28344.67 and
		// returns 28344.
		return (int)(mm * MM_TO_MPSf);
	}

}
