/*
 * Captures one side's border style, uncollapsed width and colour from an object's border records,
 * tagged with where the border came from. When no matching record exists, the constructors leave
 * the defaults: style None, width zero and a null colour. The column-offset constructor walks the
 * linked border records to find the one for that offset, but only for the top and bottom sides;
 * left and right always come from the first record.
 */
using ibex4.color;
using ibex4.constants;
using ibex4.logical;

namespace ibex4.utils.borderresolvers;

class SideLTR
{
  public int width_uncollapsed;
  public FOColour color;
  public EBorderCollapsedFrom from;
  public EBorderStyle style = EBorderStyle.None;

  public SideLTR()
  {
  }

  public SideLTR(ObjectWithAttributes source, EBorderSide side, EBorderCollapsedFrom isfrom)
  {
    width_uncollapsed = 0;
    color = null;
    from = isfrom;
    FBorders borders = source.getBorders();
    if (borders == null)
      return;
    copyFrom(borders, side);
  }

  public SideLTR(ObjectWithAttributes source, EBorderSide side, EBorderCollapsedFrom isfrom, int column_offset)
  {
    width_uncollapsed = 0;
    color = null;
    from = isfrom;
    FBorders borders = source.getBorders();
    if (borders == null)
      return;

    // top and bottom borders are held per column offset
    if (side == EBorderSide.Top || side == EBorderSide.Bottom)
    {
      while (borders != null && borders.column_offset != column_offset)
        borders = borders.next;
    }
    if (borders == null)
      return;
    copyFrom(borders, side);
  }

  private void copyFrom(FBorders borders, EBorderSide side)
  {
    // A side outside the four cases leaves the defaults in place.
    switch (side)
    {
      case EBorderSide.Top:
        style = borders.style_top;
        width_uncollapsed = borders.width_top_uncollapsed;
        color = borders.color_top;
        break;
      case EBorderSide.Bottom:
        style = borders.style_bottom;
        width_uncollapsed = borders.width_bottom_uncollapsed;
        color = borders.color_bottom;
        break;
      case EBorderSide.Left:
        style = borders.style_left;
        width_uncollapsed = borders.width_left_uncollapsed;
        color = borders.color_left;
        break;
      case EBorderSide.Right:
        style = borders.style_right;
        width_uncollapsed = borders.width_right_uncollapsed;
        color = borders.color_right;
        break;
    }
  }

  public bool getIsNone()
  {
    return style == EBorderStyle.None;
  }

  /// <summary>
  /// Compares against a different enum value than getIsNone, so a side is never both.
  /// </summary>
  public bool getIsHidden()
  {
    return style == EBorderStyle.Hidden;
  }
}
