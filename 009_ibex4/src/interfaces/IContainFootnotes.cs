/*
 * Tracks the footnotes an object holds. Single notes can be added or deleted, all can be copied
 * into a footnote region using a rendering context, or cleared.
 */
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.regions;

namespace ibex4.interfaces
{
	internal interface IContainFootnotes
	{
        void addFootnote(FOFootnote note);
        void deleteFootnote(FOFootnote note);
        void copyFootnotesToFootnoteRegion(FRenderingContext rc, FORegion region);
        void clearFootnotes();
	}
}
