using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf.leaderwriters;

/// <summary>
/// Space leader: same dot layout as DotFactory, but the character and spacing come from the space
/// settings.
/// </summary>
internal class SpaceFactory : LeaderFactory
{
    public override FPCDATA makeDotImpl (FRenderingContext rc, float font_size, FLogicalPage page)
    {
        return new FPCDATA (rc, font_size, page);
    }

    public override char getCharacter (FRenderingContext rc)
    {
        return rc.Settings.LeaderSpace;
    }

    public override float getSpacing (FRenderingContext rc)
    {
        return rc.Settings.LeaderSpaceSpacing;
    }
}
