/*
 * Builds the bookmark tree from the intermediate format. The tree is parented to the document and
 * registered with the rendering context, each bookmark is appended to the enclosing tree or
 * bookmark, and each title is set on its bookmark. Every start handler pushes its new object onto
 * the context, so the next element's handler finds it there as its parent.
 */
using ibex4.creation;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.bookmarks;

//Bookmark tree reader reads all of the bookmarks defined in the XSL-FO document and creates the
//ObjectWithAttributes hierarchy when it is advanced.
class BookmarkTreeReader : XMLEventReader
{
  protected override IFIterator getIterator(FIntermediateFormat iform)
  {
    return iform.getBookmarkTreeIterator();
  }

  public BookmarkTreeReader()
  {
    _eventMap.Add("bookmark-tree", new BookmarkTreeEventHandler());
    _eventMap.Add("bookmark", new BookmarkEventHandler());
    _eventMap.Add("bookmark-title", new BookmarkTitleEventHandler());
  }

  /// <summary>
  /// Text is kept only while a bookmark-title is on top of the wrapper stack; text anywhere else in
  /// the tree is dropped.
  /// </summary>
  protected override void characters(FRenderingContext rc, XMLContext context, string text)
  {
    if (context.peekWrapperStack() is FOBookmarkTitle)
    {
      CharacterProcessor.characters(rc, context, text);
    }
  }
}

class BookmarkTreeEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent ev)
  {
    FOBookmarkTree bookmarktree = new FOBookmarkTree(rc);

    bookmarktree.SetProperties_ZOrder_Parent(ev.attrs, ev.context, true);
    bookmarktree.setParent(rc.getDocument());
    rc.setBookmarkTree(bookmarktree);

    ev.context.push(bookmarktree);
  }
}

class BookmarkEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent ev)
  {
    FOBookmark bookmark = new FOBookmark(rc);

    bookmark.SetProperties_ZOrder_Parent(ev.attrs, ev.context, true);

    ObjectWithAttributes parent = ev.context.peek();
    // Nesting is enforced here. A bookmark outside a bookmark-tree or another bookmark stops
    // reading with an exception rather than a warning.
    if (parent is not AbstractBookmarkContainer)
    {
      throw new System.Exception(
        bookmark.getXMLLocation() + " found a bookmark but parent element is not a bookmark-tree or bookmark");
    }

    ((AbstractBookmarkContainer)parent).push_back(bookmark);

    ev.context.push(bookmark);
  }

  public override void OnEnd(FRenderingContext rc, XMLContext context)
  {
    base.OnEnd(rc, context);
  }
}

class BookmarkTitleEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent ev)
  {
    FOBookmarkTitle fo = new FOBookmarkTitle(rc);

    fo.SetProperties_ZOrder_Parent(ev.attrs, ev.context, true);

    ObjectWithAttributes parent = ev.context.peek();
    if (parent is not FOBookmark)
    {
      throw new System.Exception(
        ev.context.getXMLLocation() + " found a bookmark-title but parent element is not a bookmark element");
    }

    ((FOBookmark)parent).setTitle(fo);

    ev.context.push(fo);
  }

  /// <summary>
  /// Pops the context directly instead of going through the base end handler.
  /// </summary>
  public override void OnEnd(FRenderingContext rc, XMLContext context)
  {
    context.pop();
  }
}
