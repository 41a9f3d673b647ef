/*
 * Base class for inline-level nodes placed on a line. It holds the vertical metrics, font list and
 * space/precedence values that line building reads, plus default answers (no letters, no bidi, no
 * width change) that subclasses override. It also keeps two lists of Edge records, each tying an
 * FOInline to a start or end marker whose width this node carries. Edges are added, switched off
 * when an inline is split across lines, summed into width, pruned of inactive entries, and rebuilt
 * with fresh markers by generateNewEdges when a line is reformatted. Moving a node onto an FFOLine
 * first copies inherited properties from its old inline ancestors.
 */
using System;
using ibex4.bidi;
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;

namespace ibex4.formattingobjects.inline
{
	internal abstract class FInlineLevelNode : FONodeWithDynamicContent, IAnObjectWithBorders
	{
		/// <summary>
		/// Both lists hold Edge objects, since every loop below casts each item to Edge. While an
		/// edge is activated, the width of its marker is counted against this node.
		/// </summary>
		public ExtendedList<object> leading_edges = new ExtendedList<object>();
		public ExtendedList<object> trailing_edges = new ExtendedList<object>();
		public int num_times_formatted;					// Number of time the line containing the inline has had to be resized to fit a page.
		public bool suppressed;
		public int		sequence_number_ignoring_inline_markers; // used for index-related analysis
		private bool _first_child_we_are;
		private bool _inline_is_split_by_block;
		public int		inline_raw_space_start, inline_raw_space_end;
		public bool		inline_retain_space_start, inline_retain_space_end;
		public int		  inline_precedence_left;
		public bool		  inline_precedence_left_is_forced;
		public int			  textarea_precedence_right;
		public bool	   textarea_precedence_right_is_forced;
		public bool baselineShiftIncreasesLineHeight = true;
		private bool _pending;
		public int ascender, above_baseline, below_baseline, baseline_shift, descender, half_leading;
		public float FontSize;
		public FWordFontList Fonts;
		/// <summary>
		/// Each concrete node sets its own allocation_ipd here. previousOnLine is the node before
		/// it on the line, or null, as InlineEndMarker.create passes.
		/// </summary>
		public abstract void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine);
		public FInlineLevelNode( FRenderingContext rc)
			: base(rc)
		{
			Fonts = new FWordFontList(rc);
		}
		public virtual int getLetterCount()
		{
			return 0;
		}
		public virtual bool getHasAnyLetters()
		{
			return false;
		}
		public virtual bool getNeedsBidi(FRenderingContext rc)
		{
			return false;
		}
		/// <summary>
		/// A node without letters still adds exactly one entry to each list, a neutral type paired
		/// with a space character, so the types list and the chars list grow in step.
		/// </summary>
		public virtual void appendBidiTypes(FRenderingContext rc, ExtendedList<EBidiType> types, ExtendedList<int> chars)
		{
			types.push_back(EBidiType.ON);
			chars.push_back(Unicode.SPACE);
		}
		public override object Clone()
		{
			return base.Clone();
		}
		public virtual bool getIsWhitespace()
		{
			return false;
		}
		public virtual bool getIsNonBreakingWhitespace()
		{
			return false;
		}
		public virtual bool getTryAndForceOntoLine()
		{
			return false;
		}
		/// <summary>
		/// Only the five listed keywords are told apart; any other value falls through to Dominant.
		/// </summary>
		public Baseline getAlignmentBaseline() {
			String align = @get(Ids.ALIGNMENT_BASELINE).getString(this);
			if ("before-edge".Equals(align)) {
				return Baseline.BeforeEdge;
			} else if ("text-before-edge".Equals(align)) {
				return Baseline.TextBeforeEdge;
			} else if ("after-edge".Equals(align)) {
				return Baseline.AfterEdge;
			} else if ("text-after-edge".Equals(align)) {
				return Baseline.TextAfterEdge;
			} else if ("middle".Equals(align)) {
				return Baseline.Middle;
			} else {
				return Baseline.Dominant;
			}
		}
		public virtual HeightSource getHeightSource() {
			return HeightSource.FontSize;
		}
		/// <summary>
		/// By default the block-progression height is the font-size, and it is stored as well as
		/// returned. FOLeader overrides this to use line-height instead.
		/// </summary>
		public virtual int recalculateBlockProgressionDimension()
		{
			this.allocation_block_progression_dimension = this.@get(Ids.FONT_SIZE).getMps(this);
			return this.allocation_block_progression_dimension;
		}
		public bool getPending()
		{
			return this._pending;
		}
		public void setPending(bool pending)
		{
			this._pending = pending;
		}
		public virtual int recalculateWidth()
		{
			return this.allocation_ipd;
		}
		public virtual int expandFirstCharBy(int increase)
		{
			return 0; 
		}
		public virtual int increaseWidthOfEachCharExceptFirst(int increase)
		{
			return 0; 
		}
		public virtual bool addAssociatedFloatToContainingNRA(AreaStack stack)
		{
			return false;
		}
		public virtual void OnRepositioned(int old_allocation_offset_start_edge, int old_allocation_offset_before_edge)
		{
		}
		public virtual int getContentWidthEstimate()
		{
			return 0;
		}
		public virtual bool getRequiresBidiOrShaping()
		{
			return false;
		}
		/// <summary>
		/// This only matters when a node moves from a non-line parent onto an FFOLine. Inherited
		/// values are copied before base.setParent runs, because afterwards the old ancestors can
		/// no longer be reached through getParent.
		/// </summary>
		public override ObjectWithAttributes setParent(ObjectWithAttributes new_parent) {
			if (new_parent is FFOLine)
			{
				ObjectWithAttributes current_parent = this.getParent();
				if (current_parent != null && !(current_parent is FFOLine))
				{
					// Collects the parent chain upward, stopping before the first BlockLevelNode,
					// so only the intervening inline ancestors supply inherited properties.
					ExtendedList<object> chain = new ExtendedList<object>();
					for (ObjectWithAttributes node = this.getParent(); node != null; node = node.getParent())
					{
						if (node is BlockLevelNode)
							break;
						chain.push_back(node);
					}
					CopyInheritedPropertiesFrom(chain);
					copyOneLevelAboveFrom(getParent());
				}
			}
			return base.setParent(new_parent);
		}
		public virtual bool getRenderEvenIfEmpty() {
			// A node with its own, non-inherited id is rendered even when it is empty.
			if (this.GetHasPropertyNotInherited(Ids.ID))
			{
				return true;
			}
			return false;
		}
		public virtual void truncateToLength(int max_length)
		{
		}
		public FInlineLevelNode setInlineSplitByBlock(bool arg) {
			this._inline_is_split_by_block = arg;
			return this;
		}
		public bool getSplitByBlock() {
			return this._inline_is_split_by_block;
		}
		public bool getFirstChildWeAre() {
			return this._first_child_we_are;
		}
		public void setFirstChildWeAre(bool value) {
			this._first_child_we_are = value;
		}
		/// <summary>
		/// Does nothing if there are no prevailing inlines, or if this node already sets the
		/// property whose id is held in one. Otherwise it takes that property's value, read as a
		/// colour, from the first inline in the reversed PrevailingInlines list that sets it
		/// directly, then recomputes background traits.
		/// </summary>
		public void getOwnBackgroundFromNested() {
			if (this.PrevailingInlines.empty())
				return;
			int one = 27;
			if (this.GetHasPropertyNotInherited(one))
				return;
			foreach (FOInline fo in this.PrevailingInlines.Reversed())  { 
				if (fo.GetHasPropertyNotInherited(one)) {
					this.setAttribute(one, fo.@get(one).getColor(fo));
					this.calcBackgroundTraits();
					return;
				}
			}
		}
	    public virtual bool getNaturalLanguageBreaksKeepWithNext() {
			return true;
		}
		public virtual bool getNaturalLanguageBreaksKeepWithPrev() {
			return true;
		}
		/// <summary>
		/// On reformatting (after a split) each edge gets fresh start and end markers made from its
		/// inline, as an overflow word gets them, keeping whether the edge is active.
		/// </summary>
		public void generateNewEdges(FRenderingContext rc)
		{
			// Copies are taken first because both lists are cleared before being refilled;
			// iterating the live lists would see nothing.
			ExtendedList<object> leading = getLeadingEdges();
			ExtendedList<object> trailing = getTrailingEdges();
			leading_edges.clear();
			trailing_edges.clear();
			foreach (Edge e in leading)
			{
				InlineStartMarker im = new InlineStartMarker(rc, e.inline);
				im.setProperties(e.inline.getProperties());
				im.calcBackgroundTraits();
				// Each new marker takes its inline's properties, and the activated flag is copied
				// over, so edges that were switched off stay off after reformatting.
				addLeadingEdge(e.inline, im).activated = e.activated;
			}
			foreach (Edge e in trailing)
			{
				InlineEndMarker iem = new InlineEndMarker(rc, e.inline);
				iem.setProperties(e.inline.getProperties());
				addTrailingEdge(e.inline, iem).activated = e.activated;
			}
		}
		public Edge addLeadingEdge(FOInline inline, InlineStartMarker ism)
		{
			Edge edge = new Edge(inline, ism);
			leading_edges.push_back(edge);
			return edge;
		}
		public Edge addTrailingEdge(FOInline inline, InlineEndMarker ism)
		{
			Edge edge = new Edge(inline, ism);
			trailing_edges.push_back(edge);
			return edge;
		}
		public void addTrailingEdge(Edge edge)
		{
			this.trailing_edges.push_back(edge);
		}
		/// <summary>
		/// Returns a copy, so callers may iterate it while this node's lists are cleared or
		/// replaced.
		/// </summary>
		public ExtendedList<object> getLeadingEdges()
		{
			return new ExtendedList<object>(this.leading_edges);
		}
		public ExtendedList<object> getTrailingEdges()
		{
			return new ExtendedList<object>(this.trailing_edges);
		}
		/// <summary>
		/// Inlines are matched by reference. Inactive edges never count, even for the same inline.
		/// </summary>
		public bool getContainsActivatedLeadingInline(FOInline inline)
		{
			foreach (Edge ob in this.leading_edges)
			{
				if (ob.activated)
				{
					if (ob.inline == inline)
					{
						return true;
					}
				}
			}
			return false;
		}
		public int getSumOfActiveEdges()
		{
			return this.getSumOfLeadingEdges() + this.getSumOfTrailingEdges();
		}
		/// <summary>
		/// Adds start_marker.allocation_ipd for activated edges only. For trailing edges that field
		/// holds the end marker. Example: active edges of 1000 and 1500 plus an inactive one of 800
		/// give 2500.
		/// </summary>
		private int getSumOf(ExtendedList<object> edges)
		{
			int retval = 0;
			foreach (Edge ob in edges)
			{
				if (ob.activated)
				{
					retval = retval + ob.start_marker.allocation_ipd;
				}
			}
			return retval;
		}
		public int getSumOfLeadingEdges()
		{
			return this.getSumOf(this.leading_edges);
		}
		public int getSumOfTrailingEdges()
		{
			return this.getSumOf(this.trailing_edges);
		}
		/// <summary>
		/// Switches off only the first activated edge for that inline. Any later duplicates stay
		/// active.
		/// </summary>
		public void deactivateTrailingEdge(FOInline inline)
		{
			foreach (Edge ob in this.trailing_edges)
			{
				if (ob.activated)
				{
					if (ob.inline == inline)
					{
						ob.activated = false;
						return;
					}
				}
			}
		}
		/// <summary>
		/// For each incoming edge with a non-null inline, matching active edges here are switched
		/// off. On the last word of a line, an edge whose inline retains its end border on split is
		/// left active. Nothing happens if this node has no trailing edges.
		/// </summary>
		public void deactivateTheseTrailingEdges(ExtendedList<object> in_trailing_edges, bool last_word_on_line)
		{
			if(this.trailing_edges.empty())
			{
				return;
			}
			foreach(Edge my_edge in in_trailing_edges)
			{
				if(my_edge.inline != null)
				{
					foreach(Edge edge in this.trailing_edges)
					{
						if(edge.activated)
						{
							if(my_edge.inline == edge.inline)
							{
								if(!last_word_on_line)
								{
									edge.activated = false;
								}
								else
								{
									if(!edge.inline.getRetainEndBorderOnSplit())
									{
										edge.activated = false;
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// An empty input is returned as the same instance. Otherwise a new list with only the
		/// activated edges is built, keeping their order.
		/// </summary>
		public ExtendedList<object> removeInactiveEdges(ExtendedList<object> edges)
		{
			if(edges.empty())
			{
				return edges;
			}
			ExtendedList<object> ret = new ExtendedList<object>();

			foreach (Edge edge in edges)
			{
				if(edge.activated)
				{
					ret.push_back(edge);
				}
			}
			return ret;
		}

		/// <summary>
		/// Replaces both lists with pruned copies, so earlier results from getLeadingEdges or
		/// getTrailingEdges no longer share state with this node.
		/// </summary>
		public void removeInactiveEdges()
		{
			this.leading_edges = this.removeInactiveEdges(this.leading_edges);
			this.trailing_edges = this.removeInactiveEdges(this.trailing_edges);
		}
	}
}
