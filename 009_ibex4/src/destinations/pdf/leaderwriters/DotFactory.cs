/*
 * Leader factory that draws dot leaders. Each dot is a plain FPCDATA text item, and its character
 * and step factor come from the rendering settings' leader-dot values.
 */
using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf.leaderwriters;

internal class DotFactory : LeaderFactory
{
    public override FPCDATA makeDotImpl (FRenderingContext rc, float font_size, FLogicalPage page)
    {
        return new FPCDATA (rc, font_size, page);
    }

    public override char getCharacter (FRenderingContext rc)
    {
        return rc.Settings.LeaderDot;
    }

    public override float getSpacing (FRenderingContext rc)
    {
        return rc.Settings.LeaderDotSpacing;
    }
}
