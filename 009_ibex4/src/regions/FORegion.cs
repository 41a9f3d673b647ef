/*
 * Models a page region that owns three child reference areas (before-float, main and footnote) and
 * queues the blocks, footnote bodies, separator blocks and before-floats still waiting to be
 * placed in it. constructChildAreas must run before Dispose,
 * performPostLayoutExpansionAndAlignment or accept, since those use the children without null
 * checks. calculateContentRectangle derives the content box and copies it into whichever children
 * exist. Footnote layout places separator blocks ahead of queued bodies in the footnote area and
 * caches their total height, which can be recomputed or overridden. Column geometry is derived
 * lazily from allocation width, gap and column count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ibex4.collections;
using ibex4.constants;
using ibex4.creation;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.intermediateformat;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using ibex4.visitors;

namespace ibex4.regions;

/// <summary>
/// Orders footnote bodies by ascending footnote number using subtraction; for example numbers 3 and
/// 7 give -4, so 3 sorts first. A null on either side compares as equal.
/// </summary>
internal class CompareFootnoteBodyByNumberT : IComparer<FOFootnoteBody> {
	public int Compare (FOFootnoteBody f1, FOFootnoteBody f2) {
		if ((f1 == null) || (f2 == null))
			return 0;

		return (f1.containingFootnote.getFootnoteNumber()) - (f2.containingFootnote.getFootnoteNumber());
	}
}

internal abstract class FORegion : ObjectWithAttributes, IAnObjectWithBorders, AReferenceArea, IDisposable, IPDFWritable, IVisitable {

	private int _col_count; // The number of columns (as specified by the "column-count" property
	private int _gap;
	private int _oneColumnWidth; //  The width of a column in this region: _oneColumnWidth = (_allocationIPD - (_col_count - 1) * _gap) / _col_count.

	private FlowRouting _flowRouting = null;

	/// <summary>
	/// Blocks waiting for placement; empty() looks only at this list.
	/// </summary>
	private ExtendedList<BlockLevelNode> m_unpositionedNormalBlocks = new ();
	/// <summary>
	/// Kept sorted by footnote number only when bodies arrive through addUnpositionedFootnote.
	/// </summary>
	private ExtendedList<FOFootnoteBody> m_unpositionedFootnoteBodies = new ();

	/// <summary>
	/// Filled lazily from the page sequence header on first request and then reused.
	/// </summary>
	private ExtendedList<BlockLevelNode> _unpositionedFootnoteSeparatorBlocks = new ();
	private ExtendedList<FOFloat_Before> m_unpositionedBeforeFloats = new ();  // i.e. the set of floats seen and not yet placed

	private BeforeFloatReferenceArea m_bfra;  // i.e. Before-Floating Reference Area
	private FootnoteReferenceArea m_fnra;
	private MainReferenceArea m_mra;

	/// <summary>
	/// Summed height of the footnote area's content, written by LayoutFootnotes,
	/// recalculateHeightOfFootnotes, setHeightOfFootnotes and
	/// moveBlockFromMainToFootnoteReferenceArea.
	/// </summary>
	private int _heightOfFootnotesInFNRA;

	private ERegionType _type;
	private string _name;
	private bool _exists;

	public FORegion (FRenderingContext rc, string name, ERegionType type, int col_count) : base (rc) {
		_name = name;
		_type = type;
		_col_count = col_count;
	}

	public ExtendedList<BlockLevelNode> getUnpositionedNormalBlocks() {
		return m_unpositionedNormalBlocks;
	}

	public void addUnpositionedNormalBlock(BlockLevelNode block) {
		m_unpositionedNormalBlocks.push_back(block);
	}

	public void addUnpositionedNormalBlocks(ExtendedList<object> list) {
		if (!ExtendedList<object>.empty(list))
			m_unpositionedNormalBlocks.add_range(list);
	}

	/// <summary>
	/// Moves every positioned main-area block into a cleared footnote area and sizes it to their
	/// recomputed heights, so its content ends at the region's bottom: allocation 700000 with hf
	/// 50000 puts the top edge at 650000.
	/// </summary>
	public void moveBlockFromMainToFootnoteReferenceArea() {
		ExtendedList<BlockLevelNode> list = m_mra.getPositionedBlocksFromAll_SRA_NRA();
		m_mra.deleteAllSpanReferenceAreas();
		m_fnra.deleteAllSpanReferenceAreas();
		m_fnra.add_range(list);
		// look for the height needed for the footnotes
		int hf = 0;
		foreach (BlockLevelNode bln in list)
			hf += bln.recalculateOwnBlockProgressionDimension(m_rc);
		setHeightOfFootnotes(hf);
		m_fnra.content_offset_top_edge = allocation_block_progression_dimension - hf;
	}

	/// <summary>
	/// Null footnotes, bodyless footnotes and bodies already queued are ignored. The body is linked
	/// to its footnote before sorting, because the comparer reads the footnote number through
	/// containingFootnote.
	/// </summary>
	public void addUnpositionedFootnote (FOFootnote footnote) {
		if (footnote == null)
			return;
		FOFootnoteBody body = footnote.getBody();
		if (body is {} body1 && !m_unpositionedFootnoteBodies.Contains(body1)) {
			body1.containingFootnote = footnote;
			m_unpositionedFootnoteBodies.Add (body1);
			m_unpositionedFootnoteBodies.Sort (new CompareFootnoteBodyByNumberT());
		}
	}

	/// <summary>
	/// Loads only when the list is empty and a context is given, by replaying the
	/// footnote-separator static content of the current page sequence. Only block-level nodes are
	/// kept, each tagged with the footnote-separator class; later calls return the same list.
	/// </summary>
	public ExtendedList<BlockLevelNode> getUnpositionFootnoteSeparatorBlocks (FRenderingContext rc) {
		if ((_unpositionedFootnoteSeparatorBlocks.empty()) && (rc != null)) {
			IntermediateFormatHeader header = rc.getCurrentPageSequenceHeader();
			if (header != null) {
				IntermediateFormatHeader fnsep_header = FIntermediateFormat.getFootnoteSeparatorHeader (header);
				if (fnsep_header != null) {
					FOStaticContent sc = (FOStaticContent) XMLReplayHeader.getNodesFromFootnoteSeparatorStaticContent (rc, fnsep_header);
					ExtendedList<BlockLevelNode> list = new ExtendedList<BlockLevelNode> ();
					foreach (object o in sc) {
						if (o is BlockLevelNode node) {
							node.xsl_class = XSLClass.XSL_FOOTNOTE_SEPARATOR;
							list.push_back (node);
						}
					}
					_unpositionedFootnoteSeparatorBlocks.add_range_front (list);
				}
			}
		}
		return _unpositionedFootnoteSeparatorBlocks;
	}

	/// <summary>
	/// Appends bodies not already queued, but unlike addUnpositionedFootnote neither sorts nor sets
	/// containingFootnote.
	/// </summary>
	public void addUnpositionedFootnoteBlocks(ExtendedList<FOFootnoteBody> list) {
		if (list != null) {
			foreach (FOFootnoteBody body in list) {
				if (!m_unpositionedFootnoteBodies.Contains (body))
					m_unpositionedFootnoteBodies.Add (body);
			}
		}
	}

	public ExtendedList<FOFootnoteBody> getUnpositionedFootnoteBlocks() {
		return m_unpositionedFootnoteBodies;
	}

	/// <summary>
	/// Stores the caller's list itself, so both references share later changes.
	/// </summary>
	public void setUnpositionedFootnotes(ExtendedList<FOFootnoteBody> list) {
		m_unpositionedFootnoteBodies = list;
	}

	/// <summary>
	/// Creates fresh child areas parented to this region at the current content width;
	/// calculateContentRectangle resizes whichever children exist when run later.
	/// </summary>
	public void constructChildAreas(FRenderingContext rc) {

		m_bfra = new BeforeFloatReferenceArea(rc);
		m_bfra.allocation_ipd = m_bfra.content_ipd = content_ipd;
		m_bfra.setParent(this);

		m_mra = new MainReferenceArea(rc);
		m_mra.allocation_ipd = m_mra.content_ipd = content_ipd;
		m_mra.setParent(this);

		m_fnra = new FootnoteReferenceArea(rc);
		m_fnra.setParent(this);
		m_fnra.allocation_ipd = m_fnra.content_ipd = content_ipd;
	}

	public string getName() {
		return _name;
	}

	public ERegionType getType() {
		return _type;
	}

	public virtual bool getIsLimited() {
		return false;
	}

	public void setName(string s) {
		_name = s;
	}

	public FORegion setExists(bool b) {
		_exists = b;
		return this;
	}

	public bool empty() {
		return ExtendedList<BlockLevelNode>.empty(m_unpositionedNormalBlocks);
	}

	public bool getExists() {
		return _exists;
	}

	/// <summary>
	/// Content size is allocation minus borders and padding, with inline and block dimensions
	/// swapped when reference-orientation is 90 or 270. The switch then sets rotation and origin
	/// from getRotationDegreesChecked. For 90 and 270 it resets the content sizes to the swapped
	/// full allocation sizes. Only the 0 and default case sets the content edge offsets.
	/// </summary>
	public void calculateContentRectangle() {
		string rot_s = get(Ids.REFERENCE_ORIENTATION).getSpecifiedWithUnits();
		if ("90".Equals(rot_s) || "270".Equals(rot_s)) {
			content_ipd = allocation_block_progression_dimension - getBordersAndPaddingBlockProgressionDimension();
			content_block_progression_dimension = allocation_ipd - getBorderAndPaddingInline();
		} else {
			content_block_progression_dimension = allocation_block_progression_dimension - getBordersAndPaddingBlockProgressionDimension();
			content_ipd = allocation_ipd - getBorderAndPaddingInline();
		}
		int rota = getRotationDegreesChecked();
		switch (rota) {
			case 90:
				content_origin_offset_x = 0;
				content_origin_offset_y = allocation_block_progression_dimension;
				content_rotation_ccw_degrees = 90f;
				content_block_progression_dimension = allocation_ipd;
				content_ipd = allocation_block_progression_dimension;
				break;
			case 180:
				content_rotation_ccw_degrees = 180;
				content_origin_offset_x = allocation_ipd;
				content_origin_offset_y = allocation_block_progression_dimension;
				content_block_progression_dimension = allocation_block_progression_dimension - getBordersAndPaddingBlockProgressionDimension();
				content_ipd = allocation_ipd - getBorderAndPaddingInline();
				break;
			case 270:
				content_rotation_ccw_degrees = 270f;
				content_origin_offset_x = allocation_ipd;
				content_origin_offset_y = 0;
				content_block_progression_dimension = allocation_ipd;
				content_ipd = allocation_block_progression_dimension;
				break;
			case 0:
			default:
				content_rotation_ccw_degrees = 0;
				content_offset_top_edge = getBorderAndPaddingBefore();
				content_offset_left_edge = getBorderAndPaddingStart();
				content_block_progression_dimension = allocation_block_progression_dimension - getBordersAndPaddingBlockProgressionDimension();
				content_ipd = allocation_ipd - getBorderAndPaddingInline();
				break;
		}
		// Main and footnote areas take the region's full content size, with no rotation of their
		// own, positioned relative to this region.
		if (m_mra != null) {
			m_mra.setAreaFieldsAndColorsFrom (this, true, false);
			// the spanned region has the same dimensions as in the containing region
			m_mra.allocation_block_progression_dimension = m_mra.content_block_progression_dimension = content_block_progression_dimension;
			m_mra.allocation_ipd = m_mra.content_ipd = content_ipd;
			m_mra.transform_basis = ETransformationBasis.ContainingReferenceArea;
			m_mra.content_rotation_ccw_degrees = 0;
		}
		if (m_fnra != null) {
			m_fnra.setAreaFieldsAndColorsFrom (this, true, false);
			// the spanned region has the same dimensions as in the containing region
			m_fnra.allocation_block_progression_dimension = m_fnra.content_block_progression_dimension = content_block_progression_dimension;
			m_fnra.allocation_ipd = m_fnra.content_ipd = content_ipd;
			m_fnra.transform_basis =  ETransformationBasis.ContainingReferenceArea;
			m_fnra.content_rotation_ccw_degrees = 0;
		}
		if (m_bfra != null) {
			m_bfra.setAreaFieldsAndColorsFrom (this, true, false);
			// The before-float area keeps only the width and starts with zero height.
			m_bfra.allocation_block_progression_dimension = 0;
			m_bfra.allocation_ipd = m_bfra.content_ipd = content_ipd;
			m_bfra.transform_basis =  ETransformationBasis.ContainingReferenceArea;
			m_bfra.content_rotation_ccw_degrees = 0;
		}
	}

	/// <summary>
	/// Detaches from the parent, then disposes the three children, which must already exist.
	/// </summary>
	public void Dispose() {
		clearParent();
		m_bfra.Dispose();
		m_mra.Dispose();
		m_fnra.Dispose();
		m_bfra = null;
		m_mra = null;
		m_fnra = null;
		negateObjectNumber();
	}

	public void performPostLayoutExpansionAndAlignment (FRenderingContext rc) {
		m_bfra.performPostLayoutExpansionAndAlignment (rc);
		m_mra.performPostLayoutExpansionAndAlignment (rc);
		m_fnra.performPostLayoutExpansionAndAlignment (rc);
	}

	public FootnoteReferenceArea getFootnoteReferenceArea() {
		return m_fnra;
	}

	public MainReferenceArea getMainReferenceArea() {
		return m_mra;
	}

	public BeforeFloatReferenceArea getBeforeFloatReferenceArea () {
		return m_bfra;
	}
	public IPDFWriter getWriter () {
		return new RegionWriter ();
	}

	/// <summary>
	/// Starts from the settings' overflow default, which auto keeps. visible forces true and marks
	/// it explicit, hidden and scroll force false, and any other value keeps the default.
	/// </summary>
	public Visibility getVisibility (FRenderingContext rc) {
		Visibility v = new ();
		String s = this.get(Ids.OVERFLOW).getString (this);
		v.visible = rc.Settings.OverflowIsVisible;
		if ("auto".Equals (s))
			v.visible = rc.Settings.OverflowIsVisible;
		else if ("visible".Equals (s)) {
			v.setExplicitly = true;
			v.visible = true;
		} else if ("hidden".Equals (s))
			v.visible = false;
		else if ("scroll".Equals (s))
			v.visible = false;
		return v;
	}

	public bool hasUnpositionedFootnotes() {
		return (m_unpositionedFootnoteBodies != null) && !m_unpositionedFootnoteBodies.empty();
	}

	/// <summary>
	/// Visits the main area to collect the footnote numbers anchored there, then has the footnote
	/// area keep only bodies with those ids, handing it the pending list.
	/// </summary>
	public void moveFootnotesToPendingIfAnchorNotOnThisOrPriorPage (FRenderingContext rc, ExtendedList<FOFootnoteBody> pendingFootnotesGoHere) {
		ExtendedList<int> footnoteIdsOnThisPage = new ();
		IVisitor visitor = new GetFootnoteIdsInsideMainReferenceArea (rc, m_mra, footnoteIdsOnThisPage);
		m_mra.accept (visitor);
		m_fnra.retainOnlyFootnotesForTheseAnchorIds (pendingFootnotesGoHere, footnoteIdsOnThisPage);
	}

	public int getCountOfUnpositionedFootnotes() {
		if (m_unpositionedFootnoteBodies == null)
			return 0;
		else
			return m_unpositionedFootnoteBodies.size();
	}

    /// <summary>
    /// Relies on containingFootnote being set on every queued body.
    /// </summary>
    public int getCountOfUnpositionedFootnotesWithAnchorRendered() {
		if (m_unpositionedFootnoteBodies == null)
			return 0;

		int n = 0;
		foreach (FOFootnoteBody fnb in m_unpositionedFootnoteBodies) {
			if (fnb.containingFootnote.getAnchorHasBeenRendered())
				n++;
		}
		return n;
	}

	/// <summary>
	/// Sums height plus space before and after of positioned footnote-area blocks until nFootnotes
	/// bodies have been seen. Separators always count. A body counts toward nFootnotes either way
	/// but adds height only if its number is in footnoteIdsOnPage. For example, with separator,
	/// bodies 4 and 5, nFootnotes 2 and only 5 listed, the result is separator plus body 5.
	/// </summary>
	public int getHeightOfFootnotes (ExtendedList<int> footnoteIdsOnPage, int nFootnotes, FootnoteReferenceArea fnra) {
		if ((fnra == null) || (nFootnotes == 0) || ExtendedList<int>.empty (footnoteIdsOnPage))
			return 0;
		ExtendedList<BlockLevelNode> list = fnra.getPositionedBlocksFromAll_SRA_NRA ();
		if (ExtendedList<BlockLevelNode>.empty (list))
			return 0;
		int height = 0;
		int n = 0;
		foreach (ObjectWithAttributes o in list) {
			if (n >= nFootnotes)
				break;
			if (o is FOFootnoteBody bfn) {
				if (footnoteIdsOnPage.Contains (bfn.containingFootnote.getFootnoteNumber ()))
					height += o.allocation_block_progression_dimension + o.space_after + o.space_before;
				n++;
			} else {
				height += o.allocation_block_progression_dimension + o.space_after + o.space_before;
			}
		}
		return height;
	}

	/// <summary>
	/// Counts every body and stops right after the firstNOnPage-th one, so preceding separators are
	/// included; with separator then two bodies and firstNOnPage 1 it sums the separator and first
	/// body.
	/// </summary>
	public int getHeightOfFootnotes(int firstNOnPage) {
		if ((m_fnra == null) || (firstNOnPage == 0))
			return 0;

		ExtendedList<BlockLevelNode> list = m_fnra.getPositionedBlocksFromAll_SRA_NRA();
		if (ExtendedList<BlockLevelNode>.empty(list))
			return 0;

		int height = 0;
		int n = 0;
		foreach (ObjectWithAttributes o in list) {
			if (o is FOFootnoteBody) {
				height += o.allocation_block_progression_dimension + o.space_after + o.space_before;
				n++;
			} else
				height += o.allocation_block_progression_dimension + o.space_after + o.space_before;
			if (n >= firstNOnPage)
				break;
		}

		return height;
	}

	/// <summary>
	/// The area and the bodies come from the stack's region while the separators come from this
	/// region. Storing and rolling back the two before-edge offsets keeps layout from shifting the
	/// footnote area. The cached height is the sum of the resulting span areas.
	/// </summary>
	public void LayoutFootnotes (FRenderingContext rc, ExtendedList<object> separatorBlocks, AreaStack stack) {
		LayoutManager lm = new ();
		FORegion r = stack.getRegion();
		FootnoteReferenceArea fnra = r.getFootnoteReferenceArea();
		AreaStack footnote_stack = new AreaStack (stack, 3);
		ExtendedList<BlockLevelNode> unpositionedFOFootnoteBlockBodies = new (r.getUnpositionedFootnoteBlocks());
		// Putting the separators at the front makes them lay out above the footnote bodies.
		unpositionedFOFootnoteBlockBodies.add_range_front(getUnpositionFootnoteSeparatorBlocks(rc));
		fnra.clear();

		ValueCache2 vc = new ValueCache2(fnra);
		vc.store("allocation_offset_before_edge").store("content_offset_before_edge");

		lm.layout_footnote_region(rc, footnote_stack, unpositionedFOFootnoteBlockBodies, null, null, true);

		vc.rollback();
		_heightOfFootnotesInFNRA = 0;
		foreach (FSpanReferenceArea sra in fnra.getSRAs()) {
			_heightOfFootnotesInFNRA += sra.allocation_block_progression_dimension;
		}
	}

	/// <summary>
	/// Recomputes each span area's height before summing, so the cache reflects current contents
	/// rather than the last layout.
	/// </summary>
	public void recalculateHeightOfFootnotes() {
		_heightOfFootnotesInFNRA = 0;
		FootnoteReferenceArea fnra = getFootnoteReferenceArea();
		foreach (FSpanReferenceArea sra in fnra.getSRAs()) {
			sra.recalculateOwnBlockProgressionDimension(m_rc);
			_heightOfFootnotesInFNRA += sra.allocation_block_progression_dimension;
		}
	}

	public int getHeightOfFootnotes() {
		recalculateHeightOfFootnotes();
		return _heightOfFootnotesInFNRA;
	}

	public void setHeightOfFootnotes(int height) {
		_heightOfFootnotesInFNRA = height;
	}

	/// <summary>
	/// Visits this region, then the before-float, main and footnote areas in that order, and skips
	/// the remaining areas once the visitor reports finished.
	/// </summary>
	public void accept (IVisitor visitor) {
		visitor.push (this);
		visitor.visit (this);
		if (!visitor.getFinished ())
			m_bfra.accept (visitor);
		if (!visitor.getFinished ())
			m_mra.accept (visitor);
		if (!visitor.getFinished ())
			m_fnra.accept (visitor);
        visitor.pop ();
	}

	public void setFlowRouting (FlowRouting fr) {
		_flowRouting = fr;
	}

	public FlowRouting getFlowRouting (FRenderingContext rc) {
		return _flowRouting;
	}

	public override string getDescriptionForErrorMessages () {
		return "region";
	}

	public int getColumnCount () {
		return _col_count;
	}

	public bool getIsMultiColumn () {
		return _col_count > 1;
	}

	public void setGap (int mps) {
		_gap = mps;
	}

	/// <summary>
	/// Column n starts at n times (gap + width); allocation 100000, gap 10000 and 3 columns give
	/// width 80000/3 = 26666, so column 2 starts at 73332. The width is computed once, so the gap
	/// and allocation width must be set before any column query.
	/// </summary>
	public int getXOffsetForColumn (int colno) {
		if (_oneColumnWidth == 0)
			calculateOneColumnWidth ();
		return colno * (_gap + _oneColumnWidth);
	}

	public int getColumnWidthIncludingGap () {
		if (_oneColumnWidth == 0)
			calculateOneColumnWidth ();
		return  _gap + _oneColumnWidth;
	}

	/// <summary>
	/// With zero columns this only logs a warning and the width stays zero, so the next query tries
	/// again.
	/// </summary>
	private void calculateOneColumnWidth () {
		int ipd = allocation_ipd;
		ipd -= (_col_count - 1) * _gap;
		if (_col_count == 0)
			ibex4.logging.Logger.getLogger().warning ("FORegion has no columns");
		else
			_oneColumnWidth = ipd / _col_count;
	}

	public int getColumnWidth (bool allColumns) {
		if (allColumns)
			return allocation_ipd;
		else if (_oneColumnWidth == 0)
			calculateOneColumnWidth ();
		return _oneColumnWidth;
	}

	/// <summary>
	/// Drops references to routing, queues and child areas without disposing anything; queue
	/// getters then return null.
	/// </summary>
	public void release () {
		_flowRouting = null;
		m_unpositionedNormalBlocks = null;;
		_unpositionedFootnoteSeparatorBlocks = null;
		m_unpositionedFootnoteBodies = null;
		if (m_mra != null) {
			m_mra = null;
		}
		m_bfra = null;
		m_fnra = null;
	}

	public ExtendedList<FOFloat_Before> getUnpositionedBeforeFloats () {
		return m_unpositionedBeforeFloats;
	}

	public void addUnpositionedBeforeFloats (ExtendedList<FOFloat_Before> list) {
		if (!ExtendedList<FOFloat_Before>.empty (list))
			m_unpositionedBeforeFloats.add_range (list);
	}

	/// <summary>
	/// Skipped when bidi is disabled or not required. Otherwise it collects non-empty blocks from
	/// all three child areas and runs the final bidi pass on each, with the context flagged for the
	/// duration.
	/// </summary>
	public void ApplyFinalBidiToRegion (FRenderingContext rc) {
		if (rc.Settings.DisableBIDI || !rc.getBidiProcessingOrShapingRequired ())
			return;
		ExtendedList<FOBlock> blocks = new ();
		FindNonEmptyFOBlockVisitor visitor = new (rc, blocks);
		accept (visitor);
		if (blocks.Count == 0)
			return;
		rc.setInFinalBidiProcessing (true);
		foreach (FOBlock block in blocks) {
			block.ApplyBidiToBlock (rc, EBidiOperation.Final);
		}
        rc.setInFinalBidiProcessing (false);
	}

	public override bool getBDPCanBeRecalculated () {
		return false;
	}

    /// <summary>
    /// The first column adds its width and each further one adds width plus gap, stopping at the
    /// last column. With width 26666, gap 10000, start 1, span 5 and 3 columns this gives 26666 +
    /// 36666 = 63332. Single-column regions return content_ipd.
    /// </summary>
    public virtual int getSpannedWidth(int current_column_number_zerobased, int span) {
		int width = 0;
        if (_col_count <= 1)
            return content_ipd;

        for (int i = current_column_number_zerobased; i < _col_count && i < current_column_number_zerobased + span; i++) {
			if (i > current_column_number_zerobased)
				width += getColumnWidthIncludingGap();
			else
				width += getColumnWidth(false);
  		}

		return width;
    }

	/// <summary>
	/// True when there is no main area; otherwise the main area, and the footnote area if present,
	/// must both be empty.
	/// </summary>
	public bool getHasNothingInIt () {
		if (m_mra == null)
			return true;
		if (m_fnra == null)
			return m_mra.getHasNothingInIt ();
		return (m_mra.getHasNothingInIt() && m_fnra.getHasNothingInIt ());
	}
}
