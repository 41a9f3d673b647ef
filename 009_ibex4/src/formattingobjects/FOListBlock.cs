using System;
using System.Collections.Generic;
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects;

/// <summary>
/// top level class corresponding to the list-block element
/// </summary>
internal class FOListBlock : BlockWithBlockLevelChildren, ICloneable, IPDFWritable
{

    public FOListBlock(FRenderingContext rc) : base(rc)
    {

    }

    public override object Clone()
    {
        return (FOListBlock)base.Clone();
    }
        

    public void add(FOListItem item)
    {
        m_children.push_back(item);
        item.setParent(this);
    }

    private void addFirst(FOListItem item)
    {
        m_children.Insert(0, item);
        item.setParent(this);
    }

    private void checkDimensionsAreValid()
    {
        //do not pass the rendering context because at this stage only we are doing this so that
        //it can be used in error messages
        //we cannot call things which need the context because these functions often use the context
        //eg widths calcs which need the rendering context to return a correct result

        if ((allocation_ipd <= 0) || (content_ipd <= 0))
        {                
            // Fallback width so layout can go on; both dimensions get the same value so later
            // width calculations do not divide by zero or go negative.
            content_ipd = allocation_ipd = 5000;//do something sensible so that things dont break

            Logger.getLogger().warning("A list-block has width < 0 ");

            // Property ids 220 and 221 are compared only to add a hint to the warning; nothing
            // here changes the width based on them.
            Property provisional_distance_between_starts = get(Ids.PROVISIONAL_DISTANCE_BETWEEN_STARTS);
            Property provisional_label_separation= get(Ids.PROVISIONAL_LABEL_SEPARATION);
            if (provisional_label_separation.getMps(this) >= provisional_distance_between_starts.getMps(this))
            {
                Logger.getLogger().warning("The " + 220 + " '"
                    + provisional_label_separation.getString(this) + "' should be less than the " +
                    221 + " '" + provisional_distance_between_starts.getString(this) +"'");
            }
        }
    }
        
    
        
    public override string getDescriptionForErrorMessages()
    {
        return "list-block";
    }

    public bool allChildrenHaveKeepWithNext()
    {
        foreach (BlockLevelNode child in m_children)
        {
            if (!child.getHasKeepWithNextWithinPageOrColumn())
            {
                return false;
            }
        }
        return true;
    }

    public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
    {
        return m_children;
    }

    public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
    {
        // Block size is the stacked sum of items: own borders and padding plus, for each item,
        // space-before, space-after and its allocated size. Items at 10, 20 and 30 with 2 of space
        // each way and 4 of padding give 4+10+20+30+12 = 76.
        int total_bpd = getBordersAndPaddingBlockProgressionDimension();

        foreach (FOListItem child in m_children)
        {
            total_bpd += child.space_before;
            total_bpd += child.space_after;
            total_bpd += child.allocation_block_progression_dimension;
        }
        allocation_block_progression_dimension = total_bpd;

        // Runs after the sum so that an explicitly specified block dimension can override the
        // computed one.
        setBlockProgressionDimensionIfSpecified(false);
    }

    public override IPDFWriter getWriter()
    {
        return new ListBlockWriter();
    }
        
        
    public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
    {
        applyAnyRelativePositioning();

        if (m_children != null)
        {
            foreach (FOListItem c in m_children)
            {
                c.PerformPostLayoutExpansionAndAlignment(rc);
            }
        }
    }


    public override void accept(IVisitor visitor)
    {
        //fobject
        visitor.push(this);
        visitor.visit(this);
        // A visitor that finishes on the list-block itself skips all items, but pop still runs so
        // push and pop stay paired.
        if (!visitor.getFinished())
        {
            //list-item list
            if (m_children != null)
            {
                m_children.accept(visitor);
            }
        }                        
        visitor.pop();
    }

    public override void GetPartialSolutionsImpl(
            FRenderingContext rc, 
            AreaStack stack, 
            FSolution sol, 
            GetAreaContext context,
            int current_column_number)
    {                        
        // Items are stacked vertically, so the list-block splits like any block with block-level
        // children.
        SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOListBlock(this);
        SolutionHelper h = new SolutionHelper();                        
        h.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, adaptor, current_column_number);
    }

    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOListBlock(this);
        SolutionHelper h = new SolutionHelper();

        return h.splitForVerticalLayout(rc, stack, region, best, adaptor, regionUnpositionedBlocks, current_column_number);
    }

    protected override bool getIsAValidChild(object possible)
    {
        //the fo:list spec says that the block should be allowed to have a wrapper for inline children so we should also allow this
        if ((possible is FOWrapper_Placeholder_BlockLevel) || (possible is FOWrapper))
        {
            return true;
        }
        else if (possible is FOListItem)
        {
            return true;
        }
        return false;
    }
       
}

/// <summary>
/// Adapter that lets the shared SolutionHelper treat a list-item's label and body as horizontal
/// siblings that must split together.
/// </summary>
internal class SolutionHelperAdaptor_FOListItem : SolutionHelperAdaptor
{    
    private FOListItem _listitem;

    public SolutionHelperAdaptor_FOListItem(FOListItem block) : base(block)
    {
        _listitem = block;
    }

    public override FSolution getClassSpecificSolutionForChild(BlockLevelNode child)
    {
        if (child is FOListItemLabel)
        {
            // Label and body each get their own splitting solution type; any other child gets
            // null.
            return new ListItemLabelSplittingSolution(child);
        }
        else if (child is FOListItemBody)
        {
            return new ListItemBodySplittingSolution(child);
        }
        return null;
    }

    public override void preprocess()
    {
        //no preprocessing is needed here
    }

    public override bool empty()
    {
        return _listitem.empty();
    }

    /// <summary>
    /// A list-item has no ordered child queue to pop from, so this and first always return null;
    /// children are reached by index through getChildElementAt.
    /// </summary>
    public override ObjectWithAttributes remove_first()
    {
        //list-item-label list-item-body         
        return null;
    }

    public override ObjectWithAttributes first()
    {
        //list-item-label list-item-body
        return null;
    }

    public override int getChildElementsSize()
    {
        // Size and index come from getChildElements, so the label, when present, is always index 0
        // and the body follows.
        return _listitem.getChildElements().size();
    }

    public override ObjectWithAttributes getChildElementAt(int index)
    {
        ObjectWithAttributes child = (ObjectWithAttributes)_listitem.getChildElements().getAt(index);
        return child;
    }

    public override bool getAllElementsCanBeSplit(FRenderingContext rc, GetAreaContext context)
    {
        return _listitem.getAllElementsCanBeSplit(rc, context);
    }

    public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
    {

        return new FOListItem(rc);
        
    }
    

    public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
    {
        // Children of the wrong type, or a head that is not a list item, are ignored without
        // error.
        if ((head is FOListItem) && ((child is FOListItemLabel) || (child is FOListItemBody)))
        {
            FOListItem item = (FOListItem)head;                        
            if (child is FOListItemLabel)
            {
                item.setLabel((FOListItemLabel)child);
            }
            else if (child is FOListItemBody)
            {
                item.setBody((FOListItemBody)child);
            }

        }        
    }

    public override FSolution getClassSpecificSolution()
    {
        return new ListItemSplittingSolution((FOListItem)getBlock());
    }

    
}

/// <summary>
/// A list-item holds at most one label and one body, laid out side by side in the same vertical
/// space.
/// </summary>
internal class FOListItem : BlockLevelNode, ICloneable, IPDFWritable, IHorizontalChildren
{
    private FOListItemLabel m_label;
    private FOListItemBody m_body;

    public FOListItem(FRenderingContext rc) : base(rc)
    {
    }

    public override object Clone()
    {
        // Label and body are cloned as well, so the copy never shares them with the original;
        // setParent is not called, so their parent link is left as the clone produced it.
        FOListItem product =  (FOListItem)base.Clone();

        if (m_label != null)
        {
            product.m_label = (FOListItemLabel)m_label.Clone();
        }
        if (m_body != null)
        {
            product.m_body =  (FOListItemBody)m_body.Clone();
        }
        return product;
    }

    public void setLabel(FOListItemLabel label)
    {
        m_label = label; 
        // Throws when passed null, because setParent is called on the argument.
        m_label.setParent(this);
    }

    public FOListItemLabel getLabel()
    {
        return m_label;
    }

    public void setBody(FOListItemBody body)
    {
        m_body = body;
        m_body.setParent(this);
    }

    public FOListItemBody getBody()
    {
        return m_body;
    }

        
    public override bool positionChildElementsImpl(
            FRenderingContext rc, 
            AreaStack stack, 
            int bpd_limit, 
            bool discardOverflow, 
            Spacing spacing, 
            int current_column_number_zerobased)
    {
        //
        //  List items are two block elements side by side (for the label and the body)
        //  So to represent this in the layout these should be funneled into two disticnt nodes in the spacing tree than then get to default containing node
        //  is is here we have the interaction between the object structure and what is happening in the spacing structure

        Spacing clone_spacing;

        //Clone the spacing as we will node to recombine back into one thread at the end and apply spacing still
        clone_spacing = (Spacing)spacing.Clone();

        // Spawning happens before the null checks, so a missing label or body still yields a
        // spacing thread to combine at the end.
        Spacing childs_spacing = spacing.spawnChild(m_label);
        Spacing childs_spacing2 = clone_spacing.spawnChild(m_body);


        if (m_label != null)
        {
            m_label.calcTraits();

            int indent_start = 0;
            int indent_end = m_label.GetIndentEnd();//this was defined in spec. as 0pt though FOP uses a non zero value for this edge

            //before we layout the child element (list-item-label) we need to set things up
            //(the code shouldnt assume the ch elements will be able to work this out for themselves.
            //the reason for this is that vertical space is inserted when a child element of a list-item
            //is positioned so we need it to be positioned in the right place (after any space before the list item)
            LayoutManager.PositionChildBlock(rc, stack, m_label, indent_start, current_column_number_zerobased);

            //then lay out the children of the list-item-label
            {
                int child_bpd_limit = m_label.getBlockProgressionDimensionLimit();

                bool child_discardOverflow = m_label.getDiscardOverflow(rc);

                m_label.positionChildBlocks(
                        rc,
                        stack,
                        child_bpd_limit,
                        child_discardOverflow,
                        childs_spacing,
                        current_column_number_zerobased);
                
                
            }
        }
        if (m_body != null)
        {
            m_body.calcTraits();

            int indent_start = 0;
            
            // The body is positioned against the same stack as the label; both start at indent 0
            // here, with horizontal offsets coming from their own indents.
            LayoutManager.PositionChildBlock(rc, stack, m_body, indent_start, current_column_number_zerobased);

            {
                int child_bpd_limit = m_body.getBlockProgressionDimensionLimit();

                bool child_discardOverflow = m_body.getDiscardOverflow(rc);

                m_body.positionChildBlocks(
                        rc,
                        stack,
                        child_bpd_limit,
                        child_discardOverflow,
                        childs_spacing2,
                        current_column_number_zerobased);
                
                
            }

        }
            

        // combine the two spacing tree threads back into one which is set as the child of the value sent into this method
        spacing.absorbSpaceAfterFromLastChild(rc, childs_spacing, childs_spacing2, m_label, m_body);
        //I think this node calculates its own space because its children are determined by content
        recalculateOwnBlockProgressionDimension(rc);
            
        return true;               
    }

    public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
    {
        return ExtendedList<object>.make2ObjectList(m_label, m_body);
    }

    public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
    {
        // Side-by-side children share vertical space, so the item takes the taller of label and
        // body. Body 5+40 and label 0+30 with padding 6 give 6+45 = 51. Space-after of the
        // children is not included.
        int body_total = 0;

        if (m_body != null)
        {
            body_total += m_body.space_before;                
            body_total += m_body.allocation_block_progression_dimension;
        }
        int label_total = 0;
        if (m_label != null)
        {
            label_total += m_label.space_before;
            label_total += m_label.allocation_block_progression_dimension;                
        }

        //FO spec says use the largest as they are alwayse side by side
        allocation_block_progression_dimension =
                getBordersAndPaddingBlockProgressionDimension()
                + Math.Max(body_total, label_total);
        

        setBlockProgressionDimensionIfSpecified(false);     
    }

    public IPDFWriter getWriter()
    {
        return new ListItemWriter();
    }

    public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
    {
        applyAnyRelativePositioning();
                     
        //expand the content to fill the bpd allocated
                        
        if (m_label != null)
        {
            m_label.PerformPostLayoutExpansionAndAlignment(rc);
        }
        if (m_body != null)
        {
            m_body.PerformPostLayoutExpansionAndAlignment(rc);
        }                                       
    }

    public override void accept(IVisitor visitor)
    {
        visitor.push(this);
        visitor.visit(this);
        if (!visitor.getFinished())
        {
            if (m_label != null)
            {
                m_label.accept(visitor);
            }
            if (m_body != null)
            {
                m_body.accept(visitor);
            }
        }
        visitor.pop();
    }


    public ExtendedList<object> getHorizontalChildren()
    {
        ExtendedList<object> items = new ExtendedList<object>();
        if (m_label != null)
        {
            items.push_back(m_label);
        }
        if (m_body != null)
        {
            items.push_back(m_body);
        }
        return items;
    }
        
    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region,
            FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        // this works like the static parts split but only what needs to be copied over          
        //the temporary head node is used to build the split tree
        
        SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOListItem(this);
        SolutionHelper h = new SolutionHelper();

        return h.splitForHorizontalLayout(rc, stack, region, best, adaptor, regionUnpositionedBlocks, current_column_number);
        
    }

    public override void GetPartialSolutionsImpl(
            FRenderingContext rc, 
            AreaStack stack, 
            FSolution sol, 
            GetAreaContext context,
            int current_column_number)
    {        
        SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOListItem(this);
        SolutionHelper h = new SolutionHelper();
        h.createPartialSolutionsForHorizontalLayout(rc, stack, sol, context, adaptor, current_column_number);            
    }

        

    public override bool empty()
    {
        return (m_label == null) && (m_body == null);
    }

    public ExtendedList<object> getChildElements()
    {
        ExtendedList<object> child_objects = new ExtendedList<object>();

        if (m_label != null)
        {
            child_objects.push_back(m_label);
        }
        if (m_body != null)
        {
            child_objects.push_back(m_body);
        }
        return child_objects;
    }

    public bool getAllElementsCanBeSplit(FRenderingContext rc, GetAreaContext context)
    {
        // At the top of a page splitting is always allowed, since there is no earlier area to move
        // the item to.
        if (context.getAtTopOfPage())
        {
            return true;//as if there is no area to split!
        }
        if (m_label != null)
        {
            if (!m_label.getCanBeSplit(rc, context))
            {
                return false;
            }
        }
        if (m_body != null)
        {
            if (!m_body.getCanBeSplit(rc, context))
            {
                return false;
            }
        }
        return true;
    }
       
    public System.Collections.IEnumerator GetEnumerator()
    {
        ExtendedList<object> horizontal_children = getChildElements();
        if (horizontal_children != null)
        {
            return horizontal_children.GetEnumerator();
        }
        // Never reached in practice because getChildElements always returns a list.
        return null;
    }



    public override string getDescriptionForErrorMessages()
    {
        return "list-item";
    }

    public override bool getHasMoreThanOneBlockHorizontally()
    {
        return true;
    }




    /**
        * Returns the differnet variations of the width which can possibly be used
        * based on the content of the table cell
        * */
    public override
        AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
    {
            
        //a list item has two children the body and the label (graphic)
        
        //s figure out the minimum mps of a cell!

        AutoData specified_widths = new();
        // An explicitly specified width wins outright and skips any measurement of label and body.
        if (checkForSpecifiedWidths(specified_widths))
        {
            return specified_widths;
        }

        //work out the minimum which is that which can fit in the longest word

        //take the MAX of the inline progression dimension (for guarranteed to fit inside)
        //take the SUM of the inline proression dimension for not guaranteed to fit inside

        ExtendedMap<int, AutoData> guaranteed_lengths = new ();
        ExtendedList<object> horizontal_children = new();
        
        if (m_label != null)
        {
            horizontal_children.push_back(m_label);
        }
        if (m_body != null)
        {
            horizontal_children.push_back(m_body);            
        }
        


        foreach (object child in horizontal_children)
        {
            BlockOrInlineLevelNode n = (BlockOrInlineLevelNode)child;

            var dim = n.getCalculateAutoDataImpl(rc, depth);

            int bp = getBorderAndPaddingInline();
            // The item's own inline border and padding is added to each child's longest word
            // before the children are combined.
            dim.longest_word_mps += bp;

            if (dim != null)
            {
                // Runs exactly once with key 0, so both children fold into a single entry and the
                // result is the larger of label and body in each field, not their sum.
                for (int i = 0; i <= 0; i++)
                {
                    AutoData lengths = (AutoData)guaranteed_lengths.getObject(i);
                    if (lengths == null)
                    {
                        lengths = new AutoData();
                        guaranteed_lengths[i] = lengths;                            
                    }
                    lengths.all_words_mps = Math.Max(lengths.all_words_mps, dim.all_words_mps);
                    lengths.longest_word_mps = Math.Max(lengths.longest_word_mps, dim.longest_word_mps);
                    lengths.maximum_width_specified = Math.Max(lengths.maximum_width_specified, dim.maximum_width_specified);
                    lengths.minimum_width_specified = Math.Max(lengths.minimum_width_specified, dim.minimum_width_specified);

                }
            }
                                                                               
        }

        AutoData model = new AutoData();

        // Only key 0 exists, so this sum just copies the per-field maxima into the result.
        foreach (var pair in guaranteed_lengths)
        {                
            AutoData lengths = pair.Value;
            model.all_words_mps += lengths.all_words_mps;
            model.longest_word_mps += lengths.longest_word_mps;
            model.maximum_width_specified += lengths.maximum_width_specified;
            model.minimum_width_specified += lengths.minimum_width_specified;
        }
        return model;
    }
     

    public override bool getShouldBreakAfterOnThisObjectBePromoted(ObjectWithAttributes child)
    {
        //as a list-item-body or label is only 'part' loaded at the point the break is added we dont want the break to be put
        //onto the body or the label, so this suppresses that

        return getCompletelyLoaded();
    }
}

internal class SolutionHelperAdaptor_FOListItemBody : SolutionHelperAdaptor_BlockWithBlockLevelChildren
{
    private FOListItemBody _body;

    public SolutionHelperAdaptor_FOListItemBody(FOListItemBody cell) : base(cell)
    {
        _body = cell;
    }


    public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOListItemBody(rc);
    }

    
    public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
    {        
        // Only block-level children are added to a body head; anything else is dropped.
        if ((head is FOListItemBody) && (child is BlockLevelNode))
        {
            ((FOListItemBody)head).push_back((BlockLevelNode)child);
        }       
    }

    public override FSolution getClassSpecificSolution()
    {
        return new ListItemBodySplittingSolution(_body);
    }
}

internal class FOListItemBody : BlockWithBlockLevelChildren
{
    public FOListItemBody(FRenderingContext rc) : base(rc)
    {
    }

    public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
    {
        return m_children;
    }

    public override void GetPartialSolutionsImpl(
            FRenderingContext rc, 
            AreaStack stack, 
            FSolution sol,
            GetAreaContext context, 
            int current_column_number)
    {
        SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOListItemBody(this);
        SolutionHelper h = new SolutionHelper();
        h.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, adaptor, current_column_number);            
    }

    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOListItemBody(this);
        SolutionHelper h = new SolutionHelper();
        return h.splitForVerticalLayout(rc, stack, region, best, adaptor, regionUnpositionedBlocks, current_column_number);
    }


    public override string getDescriptionForErrorMessages()
    {
        return "list-item-body";
    }

    public override bool getGeneratesAnyAreasOtherThanChildren()
    {
        return false;
    }
}

internal class SolutionHelperAdaptor_FOListItemLabel : SolutionHelperAdaptor_BlockWithBlockLevelChildren
{
    private FOListItemLabel _cell;

    public SolutionHelperAdaptor_FOListItemLabel(FOListItemLabel cell) : base(cell)
    {
        _cell = cell;
    }

    public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOListItemLabel(rc);
    }
        
    public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
    {
        // Same rule as for the body: non block-level children are silently dropped.
        if ((head is FOListItemLabel) && (child is BlockLevelNode))
        {
            ((FOListItemLabel)head).push_back((BlockLevelNode)child);
        }
    }
        

    public override FSolution getClassSpecificSolution()
    {
        return new ListItemLabelSplittingSolution(_cell);
    }
}

internal class FOListItemLabel : BlockWithBlockLevelChildren
{    

    public FOListItemLabel(FRenderingContext rc) : base(rc)
    {
        
    }

    public override bool getGeneratesAnyAreasOtherThanChildren()
    {
        return false;
    }

    public override void GetPartialSolutionsImpl(
            FRenderingContext rc, 
            AreaStack stack, 
            FSolution sol, 
            GetAreaContext context,
            int current_column_number)
    {
        SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOListItemLabel(this);
        SolutionHelper h = new SolutionHelper();
        h.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, adaptor, current_column_number);            
    }

    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOListItemLabel(this);
        SolutionHelper h = new SolutionHelper();
        return h.splitForVerticalLayout(rc, stack, region, best, adaptor, regionUnpositionedBlocks, current_column_number);
    }


    public override string getDescriptionForErrorMessages()
    {
        return "list-item-label";
    }
}
