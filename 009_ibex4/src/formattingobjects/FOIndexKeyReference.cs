/*
 * Block-level node holding an optional page-number prefix and suffix; each setter makes the given
 * child a child of this node, emptiness means both are missing, and cloning deep-copies both
 * through those setters. splitImpl returns null.
 */
using System;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects
{
internal class FOIndexKeyReference : BlockLevelNode
{

    public FOIndexKeyReference(FRenderingContext rc) : base(rc)
    {
    }

    /// <summary>
    /// A null child just clears the prefix; a non-null one gets this node as parent before it is
    /// stored.
    /// </summary>
    public void setPrefix(FOIndexPageNumberPrefix child)
    {
        if (child != null)
        {
            child.setParent(this);
        }
        _prefix = child;
    }

    public void setSuffix(FOIndexPageNumberSuffix child)
    {
        if (child != null)
        {
            child.setParent(this);
        }
        _suffix = child;
    }


    /// <summary>
    /// Both stay null until set; either may be null on its own.
    /// </summary>
    private FOIndexPageNumberSuffix _suffix;
    private FOIndexPageNumberPrefix _prefix;



    public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public override bool empty()
    {
        // Counts as empty only when both the prefix and the suffix are missing.
        return (_prefix == null) && (_suffix == null);
    }

    public FOIndexPageNumberSuffix getSuffix()
    {
        return _suffix;
    }

    public FOIndexPageNumberPrefix getPrefix()
    {
        return _prefix;
    }

    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region,
            FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        return null;
    }

    public override object Clone()
    {
        // Copies go through the setters so they get the clone, not this node, as their parent; a
        // missing prefix or suffix is left as the base copy made it.
        FOIndexKeyReference clone = (FOIndexKeyReference)base.Clone();
        
        if (_prefix != null )
        {
            clone.setPrefix((FOIndexPageNumberPrefix)_prefix.Clone());
        }
        if (_suffix != null )
        {
            clone.setSuffix((FOIndexPageNumberSuffix)_suffix.Clone());
        }
        

        return clone;
    }
}

}
