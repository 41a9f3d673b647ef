using ibex4.renderer;
using ibex4.constants;
using ibex4.interfaces;
using ibex4.destinations.pdf.writers;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects.inline
{
    /// <summary>
    /// Inserted by FOPInline. Not formed from a tag.
    /// This is used to make inline adapters.
    /// </summary>
    internal class FOWrapper : FOInline
    {
        public FOWrapper(FRenderingContext rc) : base(rc) { }
    }

    /// <summary>
    /// Inserted by FOPInline. Not formed from a tag.
    /// This is used to make inline adapters.
    /// </summary>
    internal class FOWrapper_Placeholder_Inline : FInlineLevelNode, ibex4.interfaces.IPDFWritable
    {
        /// <summary>
        /// Either property makes an empty placeholder still render.
        /// </summary>
        private const int PROP_LITERAL_GLYPH = 219;
        private const int PROP_PLACE_HOLDER_GLYPH_WHITESPACE_FORCE = 228;

        public FOWrapper_Placeholder_Inline(FRenderingContext rc) : base(rc) { }

        public override bool getRenderEvenIfEmpty()
        {
            // We may well have a literal-glyph set on the block though.
            if(GetHasPropertyNotInherited(PROP_LITERAL_GLYPH)
                || GetHasPropertyNotInherited(PROP_PLACE_HOLDER_GLYPH_WHITESPACE_FORCE))
            {
                return true;
            }
            return base.getRenderEvenIfEmpty();
        }

        /// <summary>
        /// A placeholder never takes inline space.
        /// </summary>
        public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine)
        {
            allocation_ipd = 0;
            content_ipd = 0;
        }

        public override int recalculateWidth()
        {
            allocation_ipd = 0;
            return allocation_ipd;
        }

        public override void accept(IVisitor visitor)
        {
            visitor.visit(this);
        }

        public ibex4.interfaces.IPDFWriter getWriter()
        {
            return new PDFWrapperPlaceholderInlineWriter();
        }
    }

    /// <summary>
    /// Also inserted inline adapters.
    /// </summary>
    internal class FOInline : FInlineLevelNode, System.ICloneable, ibex4.interfaces.ITreatAsWrapper, ITextGoesInParentBlock
    {
        public FOInline(FRenderingContext rc) : base(rc)
        {
            // __idseed is a long, so it starts again at 0 only after passing int.MaxValue; ids
            // stay unique until then.
            if (__idseed > int.MaxValue)
            {
                __idseed = 0;
            }
            _id = __idseed++;
        }

        public long getInlineId()
        {
            return _id;
        }

        public EWhitespaceTreatment getWhitespaceTreatment()
        {
            BlockLevelNode b = getContainingBlockLevelNode();
            if (b != null && b is ITextDestination)
            {
                return ((ITextDestination)b).getWhitespaceTreatment();
            }

            return EWhitespaceTreatment.ignore_if_surrounding_linefeed;
        }

        public ELinefeedTreatment getLinefeedTreatment()
        {
            BlockLevelNode b = getContainingBlockLevelNode();
            if (b != null && b is ITextDestination)
            {
                return ((ITextDestination)b).getLinefeedTreatment();
            }
            return ELinefeedTreatment.ignore;
        }

        public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine)
        {
            return;
        }

        public EWhitespaceCollapse getWhitespaceCollapse()
        {
            BlockLevelNode b = getContainingBlockLevelNode();
            if (b != null && b is ITextDestination)
            {
                return ((ITextDestination)b).getWhitespaceCollapse();
            }
            return EWhitespaceCollapse.collapse;
        }

        public override void appendBidiTypes(FRenderingContext rc, ExtendedList<EBidiType> types, ExtendedList<int> chars)
        {
            // No need
        }

        public override bool getCanContainCharacterData()
        {
            return true;
        }

        public override bool getAllowsText()
        {
            return true;
        }

        public override string getDescriptionForErrorMessages()
        {
            return "inline";
        }

        public override bool getCanContainBlockLevelChildren()
        {
            return true;
        }

        public override bool getCanContainInlineLevelChildren()
        {
            return true;
        }

        public override bool getHeightPropertyAppliesToThisElement()
        {
            return true;
        }

        /// <summary>
        /// Used when spawning new copies of inlines to wrap line - break points (after the first)
        /// </summary>
        /// <returns></returns>
        public bool getFirstChildHasBeenAssigned()
        {
            return _first_child_assigned;
        }

        public void setFirstChildHasBeenAssigned(bool value)
        {
            _first_child_assigned = value;
        }

        // This exists as a way of testing whether a pointer to a child block is acutally to the same one - so can
        // then spawn a duplicate wrap around it.
        private static long __idseed = 101;

        /// <summary>
        /// Like a hook for the topmost pointer. Used when splitting lines the would infinitely loop.
        /// </summary>
        private bool _first_child_assigned = false;

        /// <summary>
        /// This exists as a way of spotting duplicates.
        /// </summary>
        private long _id;
    }

    /// <summary>
    /// The base class for inlines that can have children. It is overridden by inline-container and
    /// by FOInline.  
    /// </summary>
    internal abstract class InlineLevelNodeWithChildren : FInlineLevelNode, ibex4.interfaces.IInlineLevelNodeWithChildren
    {
        protected ExtendedList<BlockOrInlineLevelNode> m_children = new ExtendedList<BlockOrInlineLevelNode>();

        public InlineLevelNodeWithChildren(FRenderingContext rc) : base(rc) { }

        /// <summary>
        /// Children are cloned and re-parented to the copy so they no longer point at the original
        /// node.
        /// </summary>
        public override object Clone()
        {
            InlineLevelNodeWithChildren n = (InlineLevelNodeWithChildren)base.Clone();

            if (m_children != null)
            {
                n.m_children = (ExtendedList<BlockOrInlineLevelNode>)this.m_children.Clone();
                FormattingHelper.setParentOfAllChildrenInCollection(n, n.m_children);
            }
            return n;
        }

        public ExtendedList<BlockOrInlineLevelNode> getChildren()
        {
            return m_children;
        }

        public ibex4.logical.ObjectWithAttributes getLastChild()
        {
            if (ExtendedList<BlockOrInlineLevelNode>.empty(m_children))
            {
                return null;
            }
            return m_children.last();
        }

        public int getCountOfChildren()
        {
            return ExtendedList<BlockOrInlineLevelNode>.size(m_children);
        }

        public ibex4.logical.ObjectWithAttributes getFirstChild()
        {
            if (ExtendedList<BlockOrInlineLevelNode>.empty(m_children))
            {
                return null;
            }
            return m_children.first();
        }

        /// <summary>
        /// Returns true if the inline is empty. An empty inline is permitted to take up leading
        /// space.
        /// </summary>
        /// <returns></returns>
        public override bool empty()
        {
            return ExtendedList<BlockOrInlineLevelNode>.empty(m_children);
        }

        /// <summary>
        /// Removes the last child, and will cause that child to recursively perform its removal tasks.
        /// Such as communicating with any area that contains it.
        /// </summary>
        public void remove_last()
        {
            if (m_children != null)
            {
                m_children.remove_last();
            }
        }

        /// <summary>
        /// push and pop always pair up; children are skipped once the visitor reports finished.
        /// </summary>
        public override void accept(ibex4.interfaces.IVisitor visitor)
        {
            visitor.push(this);
            visitor.visit(this);
            if (!visitor.getFinished())
            {
                if (!ExtendedList<BlockOrInlineLevelNode>.empty(m_children))
                {
                    m_children.accept(visitor);
                }
            }
            visitor.pop();
        }
    }
}
