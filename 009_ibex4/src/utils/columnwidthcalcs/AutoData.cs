/*
 * Per-column widths gathered from table columns and cells for automatic layout.
 */
namespace ibex4.utils.columnwidthcalcs;

class AutoData
{
  public int longest_word_mps;
  public int all_words_mps;
  public int minimum_width_specified;
  public int maximum_width;
  public int maximum_width_specified;
  public bool expand;
}
