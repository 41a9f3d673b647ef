/*
 * Abstract base for a span reference area: a block-level node that holds an ordered list of
 * normal-flow reference areas and reports layout facts about them. Children are added with
 * push_back and taken off either end with remove_first and remove_last, while the keep-with-next
 * and keep-with-previous queries look only into the last and first child. The span type fixed at
 * construction answers getIsAllColumns, but getIsSameSpanTypeAs compares runtime subclasses
 * instead. Subclasses supply the block-progression size, partial solutions, splitting and the
 * column-balance test.
 */
using System;
using System.Collections;
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.regions
{
    internal abstract class FSpanReferenceArea : BlockLevelNode, AReferenceArea, IPDFWritable, IVisitable, System.Collections.IEnumerable
    {
        /// <summary>
        /// Ordered child areas; it starts as an empty list, though most members still guard against
        /// it being null.
        /// </summary>
        protected ExtendedList<NormalFlowReferenceArea> m_children = new ExtendedList<NormalFlowReferenceArea>();
        /// <summary>
        /// Set once by the constructor and read only by getIsAllColumns.
        /// </summary>
        protected ESpanType _spanType;
        /// <summary>
        /// True when the child areas end at uneven depths; each subclass decides what that means
        /// for its own layout.
        /// </summary>
        public abstract bool getColumnsAreUnbalanced();

        public FSpanReferenceArea(FRenderingContext rc, ESpanType spanType)
            : base(rc)
        {
            _spanType = spanType;
        }
        /// <summary>
        /// Empty means no child areas at all; children that hold no blocks still make this false,
        /// which is what getHasAnyBlocks and getHasNothingInIt look into.
        /// </summary>
        public override bool empty()
        {
            return ExtendedList<NormalFlowReferenceArea>.empty(m_children);
        }

        /// <summary>
        /// A new writer is created on every call.
        /// </summary>
        public IPDFWriter getWriter()
        {
            return new ibex4.destinations.pdf.writers.SpanReferenceAreaWriter();
        }

        #region IEnumerabe and implementation

        public int size()
        {
            if (m_children == null) return 0;
            return m_children.size();
        }

        /// <summary>
        /// Returns null instead of throwing when there are no children, so callers must check the
        /// result.
        /// </summary>
        public NormalFlowReferenceArea getNFRA_first()
        {
            if (m_children == null || m_children.empty()) return null;
            return m_children.first();
        }
        public NormalFlowReferenceArea getNFRA_last()
        {
            if (m_children == null || m_children.empty()) return null;
            return m_children.last();
        }

        #endregion
        #region External data access functions

        public bool getIsAllColumns()
        {
            return _spanType == ESpanType.all;
        }

        /// <summary>
        /// True when every child reports nothing in it; with no children the loop does not run and
        /// the result is true.
        /// </summary>
        public bool getHasNothingInIt()
        {
            if (m_children == null) return true;
            foreach (NormalFlowReferenceArea child in m_children)
            {
                if (!child.getHasNothingInIt())
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
        #region Adding to children

        /// <summary>
        /// Null areas are dropped silently; unlike the normal-flow push_back, no parent is set on
        /// the added area.
        /// </summary>
        public void push_back(NormalFlowReferenceArea block)
        {
            if (block != null)
            {
                m_children.push_back(block);
            }
        }
        #endregion

        #region ComplexSubclassSpecific

        public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
        {
        }

        public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
        {
            return null;
        }

        /// <summary>
        /// Only the last child gets the requested space after; earlier children keep theirs, and
        /// with no children the request is ignored.
        /// </summary>
        public override void setSpaceAfterOnLastChild(FRenderingContext rc, int requestedSpaceAfter)
        {
            if (m_children != null && !m_children.empty())
            {
                m_children.last().space_after = requestedSpaceAfter;
            }
        }

        /** *Get all positioned blocks from the child normal flow reference areas */
        public void getPositionedBlocksFromAll_SRA_NRA(ExtendedList<BlockLevelNode> result)
        {
            // Appends each child's blocks to the caller's list in child order without clearing it,
            // so blocks of the first child come first.
            foreach (NormalFlowReferenceArea child in m_children)
            {
                child.getPositionedBlocks(result);
            }
        }

        /** *Accept a visitor. Called by the visitor pattern*/
        public override void accept(IVisitor visitor)
        {
            // Push before visiting and pop after the children, so the visitor sees this area as
            // the enclosing node while it walks them; a finished visitor skips the children but
            // still gets its pop.
            visitor.push(this);
            visitor.visit(this);
            if (!visitor.getFinished() && m_children != null)
            {
                m_children.accept(visitor);
            }
            visitor.pop();
        }
        
        #endregion
        #region Utility methods for client classes

        /// <summary>
        /// Compares runtime subclasses rather than _spanType, so two areas of any other subclass
        /// never match, even with equal span types.
        /// </summary>
        public bool getIsSameSpanTypeAs(FSpanReferenceArea other)
        {
            if (other == null) return false;
            if (this is FSpanReferenceArea_All && other is FSpanReferenceArea_All)
            {
                return true;
            }

            if (this is FSpanReferenceArea_None && other is FSpanReferenceArea_None)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks only at the last block of the last child area; if that child is empty the answer
        /// is false even when an earlier child ends in a keep.
        /// </summary>
        public bool getLastBlockHasKeepWithNextOnPage()
        {
            if (empty()) return false;
            NormalFlowReferenceArea last_nfra = m_children.last();
            if (last_nfra.empty()) return false;
            ObjectWithAttributes last = last_nfra.last();
            if (last == null)
            {
                return false;
            }
            if (!(last is BlockLevelNode)) return false;

            if (last.getHasKeepWithNextWithinPageOrColumn()) return true; 
            return false; 
        }

        /// <summary>
        /// Mirror of the test above for the first block of the first child, with keep-with-previous
        /// in place of keep-with-next.
        /// </summary>
        public bool getFirstBlockHasKeepWithPrevOnPage()
        {
            if (empty()) return false;
            NormalFlowReferenceArea first_nfra = m_children.first();
            if (first_nfra.empty()) return false;
            ObjectWithAttributes first = first_nfra.first();
            if (first == null)
                return false;
            if (!(first is BlockLevelNode)) return false;

            if (first.getHasKeepWithPrevWithinPage()) return true;
            return false; 
        }

        /// <summary>
        /// Unlike empty, this is false when child areas exist but every one of them holds no
        /// blocks.
        /// </summary>
        public bool getHasAnyBlocks()
        {
            if (empty()) return false; 
            foreach(NormalFlowReferenceArea nfra in m_children)
            {
                if (!nfra.empty()) return true; 
            }
            return false; 
        }

        #endregion

        public NormalFlowReferenceArea last()
        {
            if (m_children == null || m_children.empty()) return null;
            return m_children.last(); 
        }

        #region Implementation of IEnumerable interface

        /** *Enumerator for iterating over all NormalFlowReferenceAreas*/
        public System.Collections.IEnumerator GetEnumerator()
        {
            // A null list yields an empty enumerator, so a foreach over this area still runs
            // without error.
            if (m_children == null) return new ExtendedList<object>().GetEnumerator();
            return m_children.GetEnumerator();
        }

        /** *Removes first element in list */
        public NormalFlowReferenceArea remove_first()
        {
            if (m_children == null || m_children.empty()) return null;
            return m_children.remove_first(); 
        }

        /** *Removes last element in list*/
        public NormalFlowReferenceArea remove_last()
        {
            if (m_children == null || m_children.empty()) return null;
            // The last child is read before removal so it can be returned.
            NormalFlowReferenceArea last = m_children.last(); 
            m_children.remove_last();

            return last;
        }

        /** *Get element at specific index */
        public object getAt(int index)
        {
            // Checks the upper bound before indexing: with 2 children, index 2 or more throws
            // IndexOutOfRangeException.
            if (m_children == null || m_children.size() <= index)
            {
                throw new IndexOutOfRangeException();
            }
            return m_children.getAt(index);            
        }       
        
        #endregion
    }
}
