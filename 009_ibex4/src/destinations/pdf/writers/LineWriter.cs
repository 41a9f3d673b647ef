/*
 * Writes one line area to PDF inside the line's allocation and content transforms, passing its
 * children to WriterFactory. A line holding deferring words is handled in one of two ways while
 * deferred rendering has not yet started. Under PDF/UA its page number citations are resolved at
 * once and the line is re-laid out before writing. Otherwise the children are walked without
 * adding objects, and a deferred-line record plus link placeholders are written, after which the
 * line and its children are detached from the tree. A baseline rule is drawn first when the
 * DrawBaseline setting is on.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.writers;




internal class LineWriter : IDCollector,IPDFWriter
{
    /// <summary>
    /// True only before the context has started rendering deferred lines and only if the line holds
    /// deferring words; once deferred rendering begins, every line is written normally.
    /// </summary>
    private bool GetHasDynamicContent(FRenderingContext rc, FFOLine line)
    {
        if (!rc.bHaveStartedRenderingDeferredLines && line.getContainsDeferringWords())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Refreshes each citation from the context, then recomputes its font size and width. FPCDATA
    /// nodes first get a font per letter and their characters translated before the width is
    /// measured.
    /// </summary>
    private void ReplacePageNumberCitations(FRenderingContext rc, AreaStack stack, FFOLine Line)
    {
        if (Line == null) { return; }

        bool bChangedContent = false;
        foreach (object node in Line)
        {
            if (node is PageNumberCitationBase)
            {
                PageNumberCitationBase pageNumberCitationBase = node as PageNumberCitationBase;
                pageNumberCitationBase.UpdateDynamicContent(rc);
                bChangedContent = true;
                AbstractInlinePlacer.updateFontSize(rc, pageNumberCitationBase);
                if (node is FPCDATA)
                {
                    FPCDATA fpcdata = (FPCDATA)node;
                    fpcdata.AssignFontToEachLetter(rc);
                    fpcdata.translateUnicodeCharsToAscii(rc);
                    pageNumberCitationBase.calculateWidth(rc, null);
                }
                else
                {
                    pageNumberCitationBase.calculateWidth(rc, null);
                }
            }
        }
        // Layout is redone once, after all citations are updated: leaders, alignment and word
        // positions only when the enclosing block is an FOBlock, then the line width in every
        // case.
        if (bChangedContent)
        {
            BlockLevelNode block_level_node = stack.getBlockLevelNode();
            if (block_level_node is FOBlock)
            {
                FOBlock fo_block = block_level_node as FOBlock;
                Line.ExpandLeadersThenAlignThenPositionWords(rc, fo_block, Line.Situation);
            }
            Line.recalculateWidth();
 
        }
    }

    /// <summary>
    /// Same test as GetHasDynamicContent; used only on the non-PDF/UA path to decide whether the
    /// line is deferred.
    /// </summary>
    private bool getDeferThisLine(FRenderingContext rc, FFOLine line)
    {
        if (!rc.bHaveStartedRenderingDeferredLines && line.getContainsDeferringWords())
        {
            return true;
        }
        return false;
    }

    public void Write(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, object obj, bool add_objects, EPassType pass_type)
    {
        FRenderingContext rc = adapter.getRC();
        FFOLine Line = (FFOLine)obj;
        Line.promoteEdges();

        bool bDeferThisLine = false;
        // Under PDF/UA the line is never deferred: its citations are filled in now and
        // bDeferThisLine stays false.
        if (rc.CreatingPDFUA())
        {
            if (GetHasDynamicContent(rc, Line))
            {
                ReplacePageNumberCitations(rc, stack,  Line);
            }
        }
        else
        {
            bDeferThisLine = getDeferThisLine(rc, Line);
        }
        using (PushAllocationTransform p1 = new PushAllocationTransform(tstack, Line))
        {
            using (PushContentTransform p2 = new PushContentTransform(tstack, Line))
            {
                if (bDeferThisLine)
                {
                    // A deferred line is still walked, but with add_objects false, so none of its
                    // objects are added here.
                    WriterFactory.WriteEnumerable(adapter, stack, tstack, Line, false, pass_type);
                }
                else
                {
                    // show baseline
                    if (rc.Settings.DrawBaseline)
                    {
                        // Moves to the dominant baseline plus 500 units, draws the rule, and pops
                        // straight away so the line content keeps the unshifted transform.
                        FTransform translateToBaseline = TransformationHelper.makeTransform(tstack, Line, 0, Line.baseline_dominant_relative_to_line + 500);
                        tstack.push(translateToBaseline);
                        adapter.writeHorizontalLine(stack, tstack, Line, true);
                        tstack.pop();
                    }
                    if (rc.CreatingPDFUA())
                    {
                        WriterFactory.WriteEnumerablePDFUALine(adapter, stack, tstack, Line, add_objects, pass_type);
                    }
                    else
                    {
                        WriterFactory.WriteEnumerable(adapter, stack, tstack, Line, add_objects, pass_type);
                    }
                }
            }
        }
        // This runs after both line transforms are popped, so the deferred record takes the
        // transform on top of the stack at that point.
        if (bDeferThisLine)
        {
            writeDeferredLineInvocation(adapter, tstack, Line, add_objects);
        }
    }

    private void writeDeferredLineInvocation(WriterAdapter adapter, TransformationStack tstack, FFOLine Line, bool add_objects) 
    {
        FRenderingContext rc = adapter.getRC();

        // The width comes from the parent's allocation; with no parent, or a parent width of 0,
        // the line's own recalculated width is used.
        int ipd = 0;
        ObjectWithAttributes parent = Line.getParent();
        if (parent != null)
        {
            ipd = parent.allocation_ipd;
        }
        if (ipd == 0)
        {
            ipd = Line.recalculateWidth();
        }
        FDeferredLine deferred_line = new FDeferredLine(rc, Line, tstack.peek(),
            rc.getPageNumberLogical(), ipd);
        // These are subtracted in offsetLeaders
        Line.setContainingReferenceAreaOffsetForLeaders(Line.getContainingReferenceArea());
        // The deferred line takes the next object number from the context before its forward
        // reference is written.
        deferred_line.setObjectNumber(adapter.getRC().getNext());
        FDeferredLineForwardReferenceWriter forward_ref_writer = new FDeferredLineForwardReferenceWriter();
        forward_ref_writer.write(adapter, tstack, deferred_line, add_objects);
        // Each child inside a basic link gets a placeholder run, set up under the line's
        // transforms, before its hyperlink is written, so link areas exist even though the text
        // itself is deferred.
        foreach (FInlineLevelNode ch in Line)
        {
            if (ch.getInsideABasicLink())
            {
                using (PushAllocationTransform p1 = new PushAllocationTransform(tstack, Line))
                {
                    using (PushContentTransform p2 = new PushContentTransform(tstack, Line))
                    {

                        FRun run = new FRun(12, rc.getFallbackFontHandle(), 0);
                        run.uid = ch.@get(Ids.ID).getString(ch);
                        run.TransformToStartOfRun = tstack.peek();
                        run.RunAllocationIPD = ch.allocation_ipd;
                        // A child with zero height borrows its parent's height, so the run's block
                        // dimension is not 0 when the parent has one.
                        if (ch.allocation_block_progression_dimension == 0 && ch.getParent() != null)
                        {
                            ch.allocation_block_progression_dimension = ch.getParent().allocation_block_progression_dimension;
                        }
                        run.RunAllocationBPD = ch.allocation_block_progression_dimension;
                        run.setAllocationStartEdge(ch.allocation_offset_left_edge);
                        if (ch is FPCDATA)
                        {
                            ((FPCDATA)ch).addTextObjectIfKeeping(run);
                        }
                        WordWriter.writeHyperLink(adapter, ch);
                    }
                    // Children that need number formats also get the page-sequence attributes
                    // appended.
                    if (ch is AnObjectNeedingNumberFormats)
                    {
                        ch.appendPageSequenceAttributes(adapter.getRC());
                    }
                }
            }
        }
        // Every child, then the line itself, is detached and the line's parent cleared. The cast
        // assumes every child is an FInlineLevelNode.
        foreach (object obj in Line)
        {
            ((FInlineLevelNode)obj).disconnectFromParent();
        }
        Line.disconnectFromParent();
        Line.setParent(null);
    }
}
