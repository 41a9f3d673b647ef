/*
 * A formatting object holding an ordered list of span reference areas, stored as plain objects and
 * cast to FSpanReferenceArea where needed. After layout, performPostLayoutExpansionAndAlignment
 * first lets the context's vertical-alignment helper align this sub-region within its parent
 * region, then runs expansion and alignment on every block gathered from all span areas and their
 * normal-flow areas. Visitors walk the span areas beneath it, and Dispose and clear both empty the
 * list.
 */
namespace ibex4.regions
{
    using ibex4.formattingobjects;

    using System;
    using System.Collections;
    using ibex4.collections;
    using ibex4.interfaces;
    using ibex4.logical;
    using ibex4.utils;
    using ibex4.renderer;

    /// <summary> A viewport into a collection of Span Reference Areas, which are
    /// viewports into Normal Flow reference areas, across the column(s).
    /// </summary>
    internal class SubRegion : FormattingObject, IVisitable, System.IDisposable, IPDFWritable, System.Collections.IEnumerable, AReferenceArea
    {
        /// <summary>
        /// push_back only accepts span reference areas, but add_range appends any enumerable, and
        /// getHasNothingInIt and the block gathering cast every element to FSpanReferenceArea.
        /// </summary>
        protected ExtendedList<object> m_span_reference_areas = new ExtendedList<object>();

        public SubRegion(FRenderingContext rc)
            : base(rc)
        {
        }

        public override bool empty()
        {
            return ExtendedList<object>.empty(m_span_reference_areas);
        }

        public void deleteAllSpanReferenceAreas()
        {
            if (!ExtendedList<object>.empty(m_span_reference_areas)) m_span_reference_areas.clear();
        }

        public SubRegion push_back(FSpanReferenceArea sra)
        {
            m_span_reference_areas.push_back(sra);
            return this;
        }

        /// <summary> Applies vertical alignment to this sub region, then post layout expansion and alignment to all positioned blocks.</summary>
        public void performPostLayoutExpansionAndAlignment(FRenderingContext rc)
        {
            // The helper may be null, in which case alignment is skipped and only the per-block
            // pass runs.
            VerticalAlignmentHelperForSubRegion hp = rc.getVerticalAlignmentHelper(this);
            if (hp != null)
            {
                // The parent is cast to FORegion, so this sub-region must sit under a region for
                // alignment to run.
                hp.align((FORegion)getParent(), this);
            }
            // get all positioned blocks 
            foreach (BlockLevelNode block in getPositionedBlocksFromAll_SRA_NRA())
            {
                // Runs after the sub-region is aligned, on each block in gather order.
                block.PerformPostLayoutExpansionAndAlignment(rc);
            }
        }
        
        /// <summary> Get all positioned blocks within all span reference areas of this sub region.</summary>
        public ExtendedList<BlockLevelNode> getPositionedBlocksFromAll_SRA_NRA()
        {
            // A new list on each call; blocks come in span-area order, then normal-flow-area order
            // within each span.
            ExtendedList<BlockLevelNode> result = new ExtendedList<BlockLevelNode>();
            foreach (object child in m_span_reference_areas)
            {
                ((FSpanReferenceArea)child).getPositionedBlocksFromAll_SRA_NRA(result);
            }
            return result;
        }
        
        public void Dispose()
        {
            // Only the list is cleared; the span areas themselves are not disposed.
            m_span_reference_areas.clear();
        }

        protected virtual void setParentOfFlowToRegionOrSubRegion(ObjectWithAttributes flow)
        {
            // The flow gets this sub-region's parent, not the sub-region itself; virtual so
            // subclasses can choose otherwise.
            flow.setParent(getParent());
        }

        public override void accept(IVisitor visitor)
        {
            visitor.push(this);
            visitor.visit(this);
            // A finished visitor skips the span areas but still gets its pop.
            if (!visitor.getFinished())
            {
                if (!ExtendedList<object>.empty(m_span_reference_areas))
                {
                    m_span_reference_areas.accept(visitor);
                }
            }
            visitor.pop();
        }

        #region SRA specific getters and setters

        public ExtendedList<object> getSRAs()
        {
            // Returns the live list, not a copy, so changes by the caller affect this sub-region.
            return m_span_reference_areas;
        }
        public FSpanReferenceArea getSRA_first()
        {
            return (FSpanReferenceArea)m_span_reference_areas.first();
        }

        public int getSpanReferenceAreaCount()
        {
            if (ExtendedList<object>.empty(m_span_reference_areas))
            {
                return 0;
            }
            return m_span_reference_areas.size();
        }

        public FSpanReferenceArea getSpanReferenceAreaBeforeThisOne(FSpanReferenceArea other)
        {
            if (ExtendedList<object>.empty(m_span_reference_areas)) return null; 
            if (other == null) return null;
            object sra = null;
            // Remembers the last element seen before other; for areas A, B, C, other = C gives B
            // and other = A gives null, while an other not in the list gives C.
            for(int q = 0; q < m_span_reference_areas.size(); q++)
            {
                object current = m_span_reference_areas.getAt(q);
                if (other == current) break;
                sra = current;
            }

            // The type check also filters out any element that is not a span reference area.
            if (sra != null && sra is FSpanReferenceArea)
            {
                return (FSpanReferenceArea)sra;
            }
            return null;
        }

		#endregion
		#region Methods deriving from IPDFWritable
		public IPDFWriter getWriter()
		{
			return new ibex4.destinations.pdf.writers.SubRegionWriter();
		}

		#endregion

		#region Implementation of IEnumerable interface

		public System.Collections.IEnumerator GetEnumerator()
		{
			if (m_span_reference_areas == null) return new ExtendedList<object>().GetEnumerator();
			return m_span_reference_areas.GetEnumerator();
		}

		public int size()
		{
			if (m_span_reference_areas == null) return 0; 
			return m_span_reference_areas.size(); 

		}

        public void clear()
        {
            if (m_span_reference_areas != null)
            {
                m_span_reference_areas.clear(); 
            }
        }
        #endregion

        public void add_range(IEnumerable other)
        {
            // The only member that recreates a null list; the new elements are appended without
            // type checks.
            if (m_span_reference_areas == null) m_span_reference_areas = new ExtendedList<object>();
            m_span_reference_areas.add_range(other);
        }


        public void remove_last()
        {
            if (m_span_reference_areas != null)
            {
                m_span_reference_areas.remove_last(); 
            }
        }


        public object last()
        {
            if (m_span_reference_areas == null) return null;
            return m_span_reference_areas.last(); 
        }

        /// <summary>
        /// True with no span areas; otherwise true only if every span area reports nothing in it.
        /// </summary>
        public bool getHasNothingInIt()
        {
            if (m_span_reference_areas == null) return true; 
            foreach(FSpanReferenceArea sra in m_span_reference_areas)
            {
                if (!sra.getHasNothingInIt()) return false; 
            }
            return true; 
        }
    }
}
