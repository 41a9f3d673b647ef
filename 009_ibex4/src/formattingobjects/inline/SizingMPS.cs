/*
 * An integer min/optimum/max triple that defaults to 0, 0 and int.MaxValue; setAll(500) pins all
 * three to 500.
 */
namespace ibex4.formattingobjects.inline;

internal class SizingMPS
{
	public int min;
	public int max;
	public int optimum;
	public int raw_value;

	public SizingMPS()
	{
		min = 0;
		optimum = 0;
		max = int.MaxValue;
	}

	public void setAll (int mps)
	{
		min = optimum = max = mps;
	}
}

internal class SizingMPS_Width : SizingMPS { public SizingMPS_Width() { } }

internal class SizingMPS_Height : SizingMPS { public SizingMPS_Height() { } }
