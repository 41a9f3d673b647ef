/*
 * A bookmark that can also hold nested bookmarks through its container base and keeps one title,
 * which is null until setTitle is called.
 */
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    using ibex4.formattingobjects.inline;

internal class FOBookmark : AbstractBookmarkContainer
{
    private FOBookmarkTitle _title;

    public FOBookmark(FRenderingContext rc) : base(rc)
    {
    }

    public void setTitle(FOBookmarkTitle t)
    {
        _title = t;
    }

    public FOBookmarkTitle getTitle()
    {
        return _title;
    }
}
}
