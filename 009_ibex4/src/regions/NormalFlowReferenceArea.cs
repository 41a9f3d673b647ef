/*
 * Holds ordered block-level children and reports on them: its size is the sum of each in-flow
 * child's size plus its space before and after, and splitting and partial solutions are handed to
 * SolutionHelper through an NRA adaptor. Children are added with push_back, which makes this area
 * their parent unless they are footnote bodies, and can be removed by index, from either end, by
 * identity or by truncation. A column number can be set in a chain and read back.
 */
using ibex4.formattingobjects;
using ibex4.layout;
using ibex4.logical;
using System;
using System.Collections;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.constants;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.regions
{ 
	/** Normal Flow reference area holds the block level elements of a single column.*/
    internal class NormalFlowReferenceArea : BlockLevelNode, IPDFWritable, IVisitable, SupportsPartialSolutions, AReferenceArea, System.Collections.IEnumerable
	{
		#region Variables

		/// <summary>
		/// Ordered child blocks; footnote bodies may sit among them without being parented to this
		/// area.
		/// </summary>
		ExtendedList<BlockLevelNode> m_children = new ExtendedList<BlockLevelNode>();
		/// <summary>
		/// Only stored and returned here, set through the chaining setter.
		/// </summary>
		int _column_number;

		#endregion
		#region Constructor

		public NormalFlowReferenceArea(FRenderingContext rc) : base(rc)
        {
		}

		#endregion
		#region Public getter and setter
        public IPDFWriter getWriter()
        {
            return new ibex4.destinations.pdf.writers.NormalFlowReferenceAreaWriter();
        }

        /// <summary>
        /// Returns this so the number can be set as the area is built, e.g. new
        /// NormalFlowReferenceArea(rc).setColumnNumber(2).
        /// </summary>
        public NormalFlowReferenceArea setColumnNumber(int colno)
        {
            _column_number = colno;
            return this;
        }
        public int getColumnNumber()
        {
            return _column_number;
        }

		public override bool empty()
		{
			return ExtendedList<BlockLevelNode>.empty(m_children);
		}

        public int getBlockCount()
        {
            if (ExtendedList<BlockLevelNode>.empty(m_children)) return 0;
            return m_children.size();
        }
        /// <summary>
        /// Judged by size, not count: children that all have zero allocated size still count as
        /// nothing in it.
        /// </summary>
        public bool getHasNothingInIt()
        {
            if (m_children == null) return true;
            foreach (BlockLevelNode c in m_children)
            {
                if (c.allocation_block_progression_dimension > 0)
                {
                    return false;
                }
            }
            return true;
        }

		#endregion
		#region Public methods

		public override string getDescriptionForErrorMessages()
		{
			return "normal-flow-reference-area";
		}

        /** *Standard push_back operation*/
		public void push_back(BlockLevelNode block)
		{
			if (block != null)
			{
                // Footnote bodies are stored but keep their existing parent.
                if (!(block is FOFootnoteBody))
                {
                    block.setParent(this);
                }
				m_children.push_back(block);	
			}
		}

		/// <summary>
		/// Appends every child, in order, to the caller's list; the list is not cleared first.
		/// </summary>
		public void getPositionedBlocks(ExtendedList<BlockLevelNode> results)
		{
			if (!ExtendedList<BlockLevelNode>.empty(m_children))
			{
				results.add_range(m_children);
			}
		}

		/** *Removes all the block level elements from Normal Flow Reference Area.*/
        public void clear()
        {
            if (m_children != null) m_children.clear(); 
        }

		#endregion
		#region Overrided and overriding methods

		public override void accept(IVisitor visitor)
		{
			visitor.push(this);
			visitor.visit(this);
            // A finished visitor skips the children but still gets its pop, keeping push and pop
            // paired.
            if (!visitor.getFinished() && !ExtendedList<BlockLevelNode>.empty(m_children))
			{
                m_children.accept(visitor);
			}
			visitor.pop();
		}

		public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
		{
			int alloc_bpd = 0;
			// alloc_bpd stays zero, so the content size set at the end equals the allocation size.
			allocation_block_progression_dimension = alloc_bpd;

            if (ExtendedList<BlockLevelNode>.empty(m_children))
            {
                // With no children the allocation is zero and the content size is left as it was.
                return; 
            }

			foreach (BlockLevelNode block in m_children)
			{
				// Absolutely positioned blocks take no space in the flow; in-flow blocks of 100
				// and 200, each with 10 space before, sum to 320.
				if (!block.getIsAbsolutelyPositioned())
				{
					allocation_block_progression_dimension += block.allocation_block_progression_dimension + block.space_before + block.space_after;
				}
			}
			content_block_progression_dimension = allocation_block_progression_dimension - alloc_bpd;

		}

		public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
		{
			SolutionHelper sh = new SolutionHelper();
			SolutionHelperAdaptor sha = new SolutionHelperAdaptor_NRA(this);
			// The shared helper sees this area's children only through the NRA adaptor.
			sh.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, sha, current_column_number);		
		}

		public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
		{
			return null;
		}

		public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
		{
			SolutionHelperAdaptor sha = new SolutionHelperAdaptor_NRA(this);
			SolutionHelper sh = new SolutionHelper();

			// Splitting uses the same helper and adaptor pair as the partial solutions, passing
			// the region and best solution through.
			return sh.splitForVerticalLayout(rc, stack, region, best, sha, regionUnpositionedBlocks, current_column_number);
		}

		#endregion

        public void removePositionedBlock(BlockLevelNode block)
        {
            // Removing from an empty list is skipped.
            if (!ExtendedList<BlockLevelNode>.empty(m_children))
            {
                m_children.remove(block);
            }
        }

        public BlockLevelNode first()
        {
            if (ExtendedList<BlockLevelNode>.empty(m_children)) return null;
            return m_children.first();
        }
        public BlockLevelNode last()
        {
            if (ExtendedList<BlockLevelNode>.empty(m_children)) return null;
            return m_children.last();
        }

        #region Implementation of IEnumerable interface

        /** Number of Block Level Elements in Normal Flow Reference Area*/
        public int size()
        {
            if (m_children == null) return 0; 
            return m_children.size();            
        }

        /** *Gets child element at specific index*/
        public object getAt(int index)
        {
            // Checks the upper bound before indexing: with 3 children, index 3 or more throws
            // IndexOutOfRangeException.
            if (m_children == null || m_children.size() <= index)
            {
                throw new IndexOutOfRangeException();
            }
            return m_children.getAt(index);                
        }

        /** *Removes child element at specific index*/
        public object remove_at(int index)
        {
            if (m_children == null || m_children.size() <= index)
            {
                throw new IndexOutOfRangeException();
            }

            // Read before removal so the removed block can be returned.
            BlockLevelNode lvl = m_children.getAt(index);
            m_children.remove_at(index);
            return lvl;
        }

        /** *Get enumerator for Normal Flow Reference Area. Enumrator is used to iterate over all the block level nodes*/
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (m_children == null) return new ExtendedList<object>().GetEnumerator();
            return m_children.GetEnumerator();
        }

        /** *Removes the first child element from the Normal Flow Reference Area*/
        public object remove_first()
        {
            if (m_children != null && !m_children.empty())
            {
                return m_children.remove_first();
                
            }
            return null; 
        }

        /** *Removes the last child element from the Normal Flow Reference Area*/
        public object remove_last()
        {
            if (m_children != null && !m_children.empty())
            {
                BlockLevelNode last = m_children.last();
                m_children.remove_last();
                return last;
            }
            return null; 
        }

        public int getCountOfLeadingElementsWhichAreNotFootnotes()
        {
            if (m_children == null) return 0;
            // Delegates to the list's count with the footnote-aware policy; a null list gives 0.
            return m_children.count(new CountLeadingElementsWhichAreNotFootnotes()); 
        }

		/** *Truncates elements in the Normal Flow Reference Area*/
        public void truncate(int size)
        {
            // Delegates to the child list; a null list is left alone.
            if (m_children != null) m_children.truncate(size);
        }
        
        #endregion

        public void removeFootnote(FOFootnote fn)
        {
            if(m_children != null) m_children.remove(fn);
        }
    }
}
