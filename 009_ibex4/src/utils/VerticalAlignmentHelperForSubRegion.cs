using System;

using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.regions;
using ibex4.utils.helpers;
using ibex4.collections;
using ibex4.constants;

namespace ibex4.utils;

/// <summary>
/// Aligns the sub-region areas as one collection, the same way nested ones are aligned; "auto"
/// leaves them untouched.
/// </summary>
internal class VerticalAlignmentHelperForSubRegion :Aligner
{
    /// <summary>
    /// Might be a little complex at first glance, because we want to consider the
    /// SRA as a collection, and thus we must align nested SRA's in exactly
    /// the same way that we align SRA's.
    /// </summary>
    public void align(FORegion region, SubRegion subregion)
    {
        // display-align is read from the region but resolved against the subregion.
        string align = region.get(Ids.DISPLAY_ALIGN).getString(subregion);
        if ("auto".Equals(align))
        {
            return;
        }

        ExtendedList<object> sub_region_areas = subregion.getSRAs();

        alignCollection(subregion, align, sub_region_areas);
    }
}
