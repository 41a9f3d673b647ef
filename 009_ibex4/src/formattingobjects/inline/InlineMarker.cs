/*
 * Shared base for markers that stand for an inline's start, continuation or end on a line. The
 * constructor records the owner's inline id and z-index and decides whether start and end borders
 * are retained, from overrides or from the owner's border conditionality being "retain". Helpers
 * strip start or end space, margin and padding, or move padding into retained space. A marker
 * counts as making marks when it has background, borders or raw space.
 */
using System;
using ibex4.constants;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.properties.generated;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects.inline
{
	internal abstract class InlineMarker : FInlineLevelNode
	{
		public int index;
		protected bool _retain_start_border;
		protected bool _retain_end_border;
		private bool _parent_inline_is_empty_or_contains_blocks;

		private long _parent_inline_id;
		protected FOInline _owner;
		/// <summary>
		/// With a null owner, the parent id stays 0 and the retain flags come only from the
		/// getAlwaysRetain overrides.
		/// </summary>
		public InlineMarker( FRenderingContext rc, FOInline owner) : base(rc)
		{
			this._owner = owner;
			if (owner != null)
			{
				this._parent_inline_id = owner.getInlineId();
			}
			if (this._owner != null)
			{
				this.z_index = this._owner.z_index;
			}
			// These virtual calls run inside the base constructor before subclass fields are set,
			// so overrides must return constants.
			if (this.getAlwaysRetainStartBorder())
			{
				this._retain_start_border = true;
			}
			else if (this._owner != null && this._owner.GetHasPropertyNotInherited(Ids.BORDER_START_WIDTH))
			{
				String use_box_decoration_break = this._owner.@get(Ids.BORDER_START_WIDTH).@get(Ids.CONDITIONALITY).getSpecifiedWithUnits();
				if ("retain".Equals(use_box_decoration_break))
				{
					this._retain_start_border = true;
				}
			}
			if (this.getAlwaysRetainEndBorder())
			{
				this._retain_end_border = true;
			}
			else if (this._owner != null && this._owner.GetHasPropertyNotInherited(Ids.BORDER_END_WIDTH))
			{
				String use_box_decoration_break = this._owner.@get(Ids.BORDER_END_WIDTH).@get(Ids.CONDITIONALITY).getSpecifiedWithUnits();
				if ("retain".Equals(use_box_decoration_break))
				{
					this._retain_end_border = true;
				}
			}
		}

		protected virtual bool getAlwaysRetainStartBorder()
		{
			return false;
		}
		protected virtual bool getAlwaysRetainEndBorder()
		{
			return false;
		}
		public bool getRetainStartBorder()
		{
			return this._retain_start_border;
		}
		public bool getRetainEndBorder()
		{
			return this._retain_end_border;
		}
		public void setParentInlineId(long id)
		{
			this._parent_inline_id = id;
		}
		public long getParentInlineId()
		{
			return this._parent_inline_id;
		}
        public override void accept(IVisitor visitor) {
			visitor.visit(this);
		}
		/// <summary>
		/// True when there is a background colour or image, any border, or non-zero raw start or
		/// end space; otherwise the marker leaves nothing visible.
		/// </summary>
		public override bool getMakesMarks()
		{
			if(this.getHasBackgroundColorOrImage())
			{
				return true;
			}
			if(this.getHasAnyBorders())
			{
				return true;
			}
			if(this.inline_raw_space_start != 0 || this.inline_raw_space_end != 0)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Clears only values set directly on this marker, so inherited values still resolve.
		/// </summary>
		public InlineMarker removeSpaceStartAttributes() {
			if (this.GetHasPropertyNotInherited(Ids.SPACE_START))
			{
				this.setPropertyToNull(Ids.SPACE_START);
			}
			if (this.GetHasPropertyNotInherited(Ids.MARGIN_LEFT))
			{
				this.setPropertyToNull(Ids.MARGIN_LEFT);
			}
			if (this.GetHasPropertyNotInherited(Ids.PADDING_LEFT))
			{
				this.setPropertyToNull(Ids.PADDING_LEFT);
			}
			return this;
		}
		public InlineMarker removeSpaceEndAttributes() {
			if (this.GetHasPropertyNotInherited(Ids.SPACE_END))
			{
				this.setPropertyToNull(Ids.SPACE_END);
			}
			if (this.GetHasPropertyNotInherited(Ids.MARGIN_RIGHT))
			{
				this.setPropertyToNull(Ids.MARGIN_RIGHT);
			}
			if (this.GetHasPropertyNotInherited(Ids.PADDING_RIGHT))
			{
				this.setPropertyToNull(Ids.PADDING_RIGHT);
			}
			return this;
		}
		/// <summary>
		/// Moves a directly set padding-left into space-end and marks that space as retain so it is
		/// not dropped at a line edge. Example: padding-left 3pt becomes a retained space-end of
		/// 3pt.
		/// </summary>
		public InlineMarker convertInlinePaddingLeftToMarkerSpaceAfter() {
			if (this.GetHasPropertyNotInherited(Ids.PADDING_LEFT)) {
	            this.setProperty(Ids.SPACE_END, this.@get(Ids.PADDING_LEFT).getSpecifiedWithUnits());
	            ((SpaceRetainProperty) ((SpaceEndProperty) this.@get(Ids.SPACE_END)).@get(Ids.CONDITIONALITY)).@set(EPropertyType.strng, "retain");
	            this.setPropertyToNull(Ids.PADDING_LEFT);
	        }
			return this;
		}
		public InlineMarker convertInlinePaddingRightToMarkerSpaceBefore() {
			if (this.GetHasPropertyNotInherited(Ids.PADDING_RIGHT)) {
	            this.setProperty(Ids.SPACE_START, this.@get(Ids.PADDING_RIGHT).getSpecifiedWithUnits());
	            ((SpaceRetainProperty) ((SpaceStartProperty) this.@get(Ids.SPACE_START)).@get(Ids.CONDITIONALITY)).@set(EPropertyType.strng, "retain");
	            this.setPropertyToNull(Ids.PADDING_RIGHT);
	        }
			return this;
		}
		public void setParentInlineIsEmptyOrContainsBlocks(bool arg) {
	        this._parent_inline_is_empty_or_contains_blocks = arg;
		}
		public bool getParentInlineIsEmptyOrContainsBlocks() {
	        return this._parent_inline_is_empty_or_contains_blocks;
		}
		/// <summary>
		/// The auto width counts only the start border and padding.
		/// </summary>
		public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
		{
			var data = new AutoData();
			data.maximum_width = this.getBorderAndPaddingStart();
			return data;
		}
    }
	/// <summary>
	/// Common base for start and continuation markers that adds nothing of its own.
	/// </summary>
	internal abstract class InlineStartOrContinueMarker : InlineMarker
	{
		public InlineStartOrContinueMarker( FRenderingContext rc, FOInline owner) : base(rc, owner)
		{
		}
	}
}
