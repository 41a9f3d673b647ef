/*
 * AbstractBookmarkContainer keeps an ordered list of bookmarks appended by push_back;
 * FOBookmarkTree is a container with nothing added, and because FOBookmark is also a container,
 * bookmarks can nest to any depth.
 */
using ibex4.collections;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    internal abstract class AbstractBookmarkContainer : FormattingObject
    {
        private ExtendedList<object> _Bookmarks = new();

        public AbstractBookmarkContainer(FRenderingContext rc) : base(rc)
        {
        }

        public void push_back(FOBookmark b)
        {
            _Bookmarks.push_back(b);
        }

        public ExtendedList<object> getBookmarks()
        {
            // The live list is returned, so changes made by the caller affect this container.
            return _Bookmarks;
        }
    }
    
internal class FOBookmarkTree : AbstractBookmarkContainer
{
    public FOBookmarkTree(FRenderingContext rc) : base(rc)
    {
    }
}
}
