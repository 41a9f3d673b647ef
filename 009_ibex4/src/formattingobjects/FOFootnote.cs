/*
 * Footnotes and their bodies as block containers laid out vertically by SolutionHelper. Each class
 * has its own adaptor, and GetPartialSolutionsImpl and splitImpl wrap the node in a new adaptor
 * for every call. That adaptor supplies heads for split parts, decides which children a head
 * accepts and provides the class-specific splitting solution. FOFootnote also carries the footnote
 * number drawn from the rendering context, flags for anchor existence, anchor rendering and
 * pending from the previous page, and the closest enclosing list block, and it locates its body by
 * scanning its children.
 */
using ibex4.collections;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.formattingobjects
{

internal class SolutionHelperAdaptor_FOFootnote : SolutionHelperAdaptor_BlockWithBlockLevelChildren
{
    private FOFootnote _footnote;

    public SolutionHelperAdaptor_FOFootnote(FOFootnote footnote) : base(footnote)
    {
        _footnote = footnote;
    }

    public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
    {
        // Split heads are built with the id "fromsplit", so each one draws a number from the
        // context's footnote sequence for that id; setFootnoteNumber can overwrite it.
        return new FOFootnote(rc, "fromsplit");
    }

    public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
    {
        // A footnote head accepts only a footnote body; any other child is dropped without an
        // error.
        if (!(head is FOFootnote) || !(child is FOFootnoteBody))
            return;
        ((FOFootnote)head).push_back((BlockLevelNode)child);
    }

    public override FSolution getClassSpecificSolution()
    {
        return new FootnoteSplittingSolution(_footnote);
    }
}

internal class SolutionHelperAdaptor_FOFootnoteBody : SolutionHelperAdaptor_BlockWithBlockLevelChildren
{
    private FOFootnoteBody _body;

    public SolutionHelperAdaptor_FOFootnoteBody(FOFootnoteBody cell) : base(cell)
    {
        _body = cell;
    }

    public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOFootnoteBody(rc);
    }

    public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
    {
        // A body head accepts any block-level child; anything else is ignored.
        if (!(head is FOFootnoteBody) || !(child is BlockLevelNode))
            return;
        ((FOFootnoteBody)head).push_back((BlockLevelNode)child);
    }

    public override FSolution getClassSpecificSolution()
    {
        return new FootnoteBodySplittingSolution(_body);
    }
}

internal class FOFootnoteBody : BlockWithBlockLevelChildren, SupportsPartialSolutions
{
    public FOFootnote containingFootnote;
    public bool doNotReformat;

    public FOFootnoteBody(FRenderingContext rc) : base(rc)
    {
    }

    public override ObjectWithAttributes setParent(ObjectWithAttributes new_parent)
    {
        return base.setParent(new_parent);
    }

    public override string getDescriptionForErrorMessages()
    {
        return "footnote-body";
    }

    public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
    {
        applyAnyRelativePositioning();
        performPostLayoutExpansionAndAlignmentOfChildren(rc);
    }

    public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
    {
        // An empty body gives null; otherwise only the first child is reported.
        if (empty())
            return null;
        return m_children.first();
    }

    public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, 
            GetAreaContext context, int current_column_number)
    {
        SolutionHelperAdaptor h = new SolutionHelperAdaptor_FOFootnoteBody(this);
        SolutionHelper helper = new();
        helper.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, h, current_column_number);
    }

    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, 
        ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        SolutionHelperAdaptor h = new SolutionHelperAdaptor_FOFootnoteBody(this);
        SolutionHelper helper = new();
        return helper.splitForVerticalLayout(rc, stack, region, best, h, regionUnpositionedBlocks, current_column_number);
    }
}

internal class FOFootnote : BlockWithBlockLevelChildren, ITextGoesInParentBlock, SupportsPartialSolutions
{
    public int inlineCount;
    private FOListBlock _closest_ancestor_list_block;
    private int _number;
    private bool _pending;

    private bool m_anchorHasBeenRendered;
    private bool _anchor_exists;

    public FOFootnote(FRenderingContext rc, string id) : base(rc)
    {
        // The number comes from the rendering context's sequence for the given id, so creating a
        // footnote advances that sequence.
        _number = rc.GetNextFootnoteSequence(id);
    }


    public bool getAnchorExists()
    {
        return _anchor_exists;
    }

    public void setAnchorExists(bool exists)
    {
        _anchor_exists = exists;
    }


    public void setFootnoteNumber(int number)
    {
        _number = number;
    }

    public FOFootnote setClosestAncestorListBlock(FOListBlock block)
    {
        _closest_ancestor_list_block = block;
        // Returns this footnote so the call can be chained.
        return this;
    }

    public FOListBlock getClosestAncestorListBlock()
    {
        return _closest_ancestor_list_block;
    }

    public void setAnchorHasBeenRendered(bool arg)
    {
        m_anchorHasBeenRendered = arg;
    }

    public bool getAnchorHasBeenRendered()
    {
        return m_anchorHasBeenRendered;
    }

    public void setPendingFromPreviousPageFlag(bool arg)
    {
        _pending = arg;
    }

    public bool getPendingFromPreviousPage()
    {
        return _pending;
    }

    public int getFootnoteNumber()
    {
        return _number;
    }

    public void setBody(FOFootnoteBody f)
    {
        // The body is appended as an ordinary child; getBody finds it again by type.
        add(f);
    }

    public FOFootnoteBody getBody()
    {
        // A missing child list or no FOFootnoteBody child gives null; if several bodies were
        // added, the first one found is returned.
        if (m_children == null) return null;
        foreach (object o in m_children)
        {
            if (o is FOFootnoteBody)
                return (FOFootnoteBody)o;
        }
        return null;
    }

    public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
    {
        applyAnyRelativePositioning();
        performPostLayoutExpansionAndAlignmentOfChildren(rc);
    }

    public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
    {
        if (m_children == null)
            return null;
        return m_children.first();
    }

    public override string getDescriptionForErrorMessages()
    {
        return "footnote";
    }

    public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
    {
        SolutionHelperAdaptor h = new SolutionHelperAdaptor_FOFootnote(this);
        SolutionHelper helper = new();
        helper.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, h, current_column_number);
    }

    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        SolutionHelperAdaptor h = new SolutionHelperAdaptor_FOFootnote(this);
        SolutionHelper helper = new();
        return helper.splitForVerticalLayout(rc, stack, region, best, h, regionUnpositionedBlocks, current_column_number);
    }
}
}
