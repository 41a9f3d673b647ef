/*
 * A span reference area whose children are stacked vertically, and the adaptor that exposes it to
 * the shared SolutionHelper. Its size is the sum of each child's size plus its space before and
 * after. Partial solutions and splitting both build a fresh SolutionHelperAdaptor_SRA_All over the
 * area and hand it to the vertical-layout helper; through the adaptor the helper can read and
 * remove children, create another FSpanReferenceArea_All and push normal-flow areas into one.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.regions
{
	/** Adaptor between the general evaluation method, which is shared between
	 * vertical and horizontal operations, and the actual structure of the SpanReferenceArea All.*/
	internal class SolutionHelperAdaptor_SRA_All : SolutionHelperAdaptor
	{
        /// <summary>
        /// Kept as the span type so its span-specific members can be called without casting.
        /// </summary>
        private FSpanReferenceArea _sra; 
		public SolutionHelperAdaptor_SRA_All(FSpanReferenceArea block) : base(block)
		{
            _sra = block; 
		}

        public override bool empty()
		{
            return _sra.empty(); 
		}

		public override ObjectWithAttributes first()
		{
			if (_sra.empty()) return null;
			return _sra.getNFRA_first();
		}

		public override int getChildElementsSize()
		{
			return _sra.size();
		}

		public override ObjectWithAttributes getChildElementAt(int index)
		{
			// Past the end getAt throws IndexOutOfRangeException; each element is cast to
			// ObjectWithAttributes.
			return (ObjectWithAttributes)_sra.getAt(index);
		}

        public override ObjectWithAttributes remove_first()
        {
            if (_sra == null || _sra.empty()) return null;
            return _sra.remove_first();
        }
		/// <summary>
		/// Floats are reported as unsplittable; every other child may be split.
		/// </summary>
		public override bool getTypeCannotBeSplit(ObjectWithAttributes obj)
		{
            if (obj is FOFloatBase)
                return true;
			return false;
		}

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
		{
			return new FSpanReferenceArea_All(rc);
		}

        public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
		{
            // A head that is not a span area or a child that is not a normal-flow area is ignored
            // without error.
            if (!(head is FSpanReferenceArea) || !(child is NormalFlowReferenceArea)) return;
            FSpanReferenceArea parent = (FSpanReferenceArea)head; 
            parent.push_back((NormalFlowReferenceArea)child); 
		}

		public override FSolution getClassSpecificSolution()
		{
            // Each call builds a new splitting solution tied to this area.
            return new SpanReferenceAreaSplittingSolution(_sra);
		}
	}

	internal class FSpanReferenceArea_All : FSpanReferenceArea, SupportsPartialSolutions
	{
		public FSpanReferenceArea_All(FRenderingContext rc) : base(rc, ESpanType.all)
		{
		}
        
		public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
		{
			int bpd = 0; 
			allocation_block_progression_dimension = bpd;

			if (m_children == null || m_children.empty()) return;

			foreach (NormalFlowReferenceArea block in m_children)
			{
				// Children stack: two children of 300 and 200, with 12 space after the first, give
				// 512.
				allocation_block_progression_dimension += block.allocation_block_progression_dimension + block.space_before + block.space_after;
			}
			// bpd stays zero, so the content size equals the allocation size.
			content_block_progression_dimension = allocation_block_progression_dimension - bpd;
		}

		public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
		{
			SolutionHelper sh = new SolutionHelper();
			SolutionHelperAdaptor sha = new SolutionHelperAdaptor_SRA_All(this);
			sh.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, sha, current_column_number);
		}

        public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
		{
			SolutionHelperAdaptor sha = new SolutionHelperAdaptor_SRA_All(this);
            SolutionHelper sh = new SolutionHelper();

            return sh.splitForVerticalLayout(rc, stack, region, best, sha, regionUnpositionedBlocks, current_column_number);
		}

        public override bool getColumnsAreUnbalanced()
        {
            return false; // No columns. 
        }
	}
}
