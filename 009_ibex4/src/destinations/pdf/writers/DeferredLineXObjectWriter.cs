using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf.writers;

/// <summary>
/// Writes a deferred line, once every page is numbered, as the form XObject its page invokes.
/// Its citations are filled in first; the line is then drawn onto a page of its own, whose content
/// stream and resources become the form's.
/// </summary>
internal class DeferredLineXObjectWriter
{
    /// <summary>
    /// tstack must hold the line's saved transform on top, as FCatalog.GenerateDeferredObjects
    /// pushes it. Objects (such as link rectangles) are added only when the related link was
    /// resolved.
    /// </summary>
    public void write(FRenderingContext rc, AreaStack stack, TransformationStack tstack, FDeferredLine deferred_line, bool related_link_was_resolved)
    {
        FFOLine line = deferred_line.getLine();
        if (line == null)
        {
            return;
        }

        bool changed = false;
        foreach (FInlineLevelNode node in line)
        {
            if (node is IUpdateWhenDeferredLineWritten citation)
            {
                // The line was detached from the tree, so each citation reads its attributes
                // through the line again.
                node.setParent(line);
                citation.setHasDynamicContent(true);
                citation.UpdateDynamicContent(rc);
                AbstractInlinePlacer.updateFontSize(rc, node);
                if (node is FPCDATA fpcdata)
                {
                    fpcdata.AssignFontToEachLetter(rc);
                    fpcdata.translateUnicodeCharsToAscii(rc);
                }
                node.calculateWidth(rc, null);
                changed = true;
            }
        }
        if (changed)
        {
            line.recalculateWidth();
        }

        PDFPage page = new PDFPage(rc.GetLogicalPage(), rc);
        WriterAdapter adapter = new WriterAdapter(rc, page);
        WriterFactory.Write(adapter, stack, tstack, line, related_link_was_resolved);

        PDFDeferredLineXObject xobject = new PDFDeferredLineXObject(rc,
            deferred_line.getLogicalPageNumber(), deferred_line.getPDFObjectNumber());
        ProcSet procset = new ProcSet();
        page.WritePageContentOntoStream(rc, xobject, procset, rc.getDocument().getDocumentColorSpace());

        // The fonts the line uses are named in the form's resources and written with the
        // document's other fonts.
        UsedFontCollection used_fonts = new UsedFontCollection();
        page.populateResourcesDictionary(rc, procset, used_fonts);
        used_fonts.writeUnwrittenFontsToObjectList(rc);
        xobject.getResourcesDictionary().addAll(page.getResourcesDictionary());

        rc.getCatalog().addUnwrittenObject(new RenderedObject(rc, xobject));
    }
}
