/*
 * Records each element's own id on the rendering context together with its logical page number and
 * the current page-sequence object number. It also places an empty marker text run for that id, so
 * later link, title and index writing can resolve forward references to it. CollectIdsAndIndexKeys
 * is the entry point: it always collects, and also logs the id with its page and x/y offsets from
 * the region when the LogXYOfIdentifiedBlocks setting is on. Writers derive from this class so
 * they can call it before writing their own content.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.writers;



using ibex4.logging;
/// <summary>
/// Collects ids and index keys and stores them for later forward reference writing link writing,
/// long title writing and index writing etc.
/// </summary>
/// <exclude></exclude>   
internal class IDCollector
{
    public void CollectIdsAndIndexKeys(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, ObjectWithAttributes source, bool add_objects)
    {
        CollectIdAttributes(adapter, tstack, source, add_objects);
        
        if (adapter.getRC().Settings.LogXYOfIdentifiedBlocks)
        {
            LogIdAttributes(adapter, stack, source);
        }
    }

    protected void LogIdAttributes(WriterAdapter adapter, AreaStack stack, ObjectWithAttributes source)
    {

        // Only an id set on the element itself counts, not an inherited one, and an empty id is
        // not logged.
        if (source.GetHasPropertyNotInherited(Ids.ID))
        {
            string? id = source.@get(Ids.ID).getString(source);
            if (id != null && id.Length > 0)
            {
                FLogicalPage? logicalPage = adapter.getRC().GetLogicalPage();
                if (logicalPage != null)
                {
                    FLogicalPageNum pageNum = logicalPage.getPageNumberLogical();
                    // Nothing is logged when there is no current logical page.
                    Logger.getLogger().info("element id=\"" + id + "\" page=\"" + pageNum.Value.ToString() + "\" x=\"" + source.getCumulativeOffsetFromRegionH(stack).ToString() + "\" y=\"" + source.getCumulativeOffsetFromRegionV(stack).ToString() + "\"");
                }
            }
        }
    }
   
    protected void CollectIdAttributes(WriterAdapter adapter, TransformationStack tstack, ObjectWithAttributes source, bool add_objects)
    {

        string? id = null;
        if (source.GetHasPropertyNotInherited(Ids.ID))
        {
            id = source.@get(Ids.ID).getString(source);
        }

        // Nothing is saved for a null or empty id, or when the context has no current logical
        // page.
        if (!StringHelper.empty(id))
        {
            FLogicalPage? logicalPage = adapter.getRC().GetLogicalPage();
            if (logicalPage != null)
            {

                FLogicalPageNum logicalPageNumber = logicalPage.getPageNumberLogical();
                FRenderingContext rc = adapter.getRC();
                // Stays 0 when there is no current page sequence.
                long pageSeqDictNum = 0L;
                FOPageSequence pageSeq = rc.getCurrentPageSequence();
                if (pageSeq != null)
                {
                    pageSeqDictNum = pageSeq.ObjectNumberInternal;
                }
                rc.SaveId(id, logicalPageNumber, pageSeqDictNum);
                // SaveId runs for every visit, but the marker run is added only once per id; a
                // later visit with the same id skips this block.
                if (!adapter.getEmptyTextObjectExistsForId(id))
                {
                    int fontHandle = rc.GetFontHandleFromFactory(source);
                    // A handle of 0 from the factory means no font was resolved for the source, so
                    // the fallback font is used instead.
                    if (fontHandle == 0)
                    {
                        fontHandle = rc.getFallbackFontHandle();
                    }
                    FRun run = createDummyRun(adapter.getRC(), fontHandle);
                    // Placed at offset 0,0, the run marks the origin of the current transform.
                    run.setOffsets(0, 0);
                    run.uid = source.@get(Ids.ID).getString(source);
                    run.source_was_root = source is FODocument_Implementation;
                    adapter.addEmptyTextObject(tstack.peek(), id, run, source.z_index, add_objects);
                    if (source is PageReferenceArea)
                    {
                        // For a page reference area, the run's start transform is built from the
                        // allocation height minus the top-edge offset; for example, height 800000
                        // and top 50000 give 750000.
                        FTransform translateToBottom = new FTransform(1, source.allocation_block_progression_dimension - source.allocation_offset_top_edge, 0);
                        run.TransformToStartOfRun = translateToBottom;
                    }
                }
            }
        }
    }

    private FRun createDummyRun(FRenderingContext rc, int fontHandle)
    {
        // Every marker run is a DummyTextObject of size 12 in the given font.
        return new DummyTextObject(12, fontHandle);
    }

}
