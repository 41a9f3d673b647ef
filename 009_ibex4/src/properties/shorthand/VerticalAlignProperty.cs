/*
 * Expands CSS vertical-align into four properties: alignment-baseline, alignment-adjust,
 * baseline-shift and dominant-baseline. Every branch sets all four at VERTICAL_ALIGN precision, so
 * each value produces a complete set. The edge keywords change only alignment-baseline. sub and
 * super change only baseline-shift. Any other value is treated as a length or percentage. In the
 * keyword branches, alignment-adjust and dominant-baseline are always "auto".
 */
using System;
using ibex4.renderer;
using ibex4.logical;
using ibex4.constants;
namespace ibex4.properties.shorthand
{
  internal class VerticalAlignProperty : ShortHandPropertyExpander
  {
    public override string getName() {return getPropertyName();	}
    public new static String getPropertyName() {return "vertical-align";}

	/// <summary>
	/// Matching is exact and case-sensitive, so a value such as "Top" is not matched by any keyword
	/// and falls through to the final branch.
	/// </summary>
	public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string s)
	{
	
		// "baseline" gives the neutral set: baseline alignment, no shift, and auto for the
		// remaining two properties.
		if ("baseline".Equals(s))
		{
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,"auto",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}
		else if ("top".Equals(s))
		{
	        // "top" aligns to the before-edge; the other three properties keep their neutral
	        // values.
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"before-edge",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,"auto",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}
		else if ("text-top".Equals(s))
		{
	        // "text-top" aligns to the text-before-edge and leaves the shift at baseline.
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"text-before-edge",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,"auto",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}
		else if ("middle".Equals(s))
		{
	        // "middle" aligns to the middle baseline, with no shift.
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"middle",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,"auto",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}
		else if ("bottom".Equals(s))
		{
	        // "bottom" aligns to the after-edge, mirroring "top".
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"after-edge",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,"auto",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}
		else if ("text-bottom".Equals(s))
		{
	        // "text-bottom" aligns to the text-after-edge, mirroring "text-top".
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"text-after-edge",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,"auto",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}
		else if ("sub".Equals(s))
		{
	        // "sub" keeps baseline alignment and expresses the lowering through baseline-shift.
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,"auto",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"sub",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}
		else if ("super".Equals(s))
		{
	        // "super" keeps baseline alignment and raises the text through baseline-shift "super".
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,"auto",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"super",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}
		else
		{
			// length or percentage
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_BASELINE,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.ALIGNMENT_ADJUST,s,PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.BASELINE_SHIFT,"baseline",PrecisionLevels.VERTICAL_ALIGN);
	        setAttributeIfNotAlreadySet(rc,container,Ids.DOMINANT_BASELINE,"auto",PrecisionLevels.VERTICAL_ALIGN);
		}

    }

  }
}
