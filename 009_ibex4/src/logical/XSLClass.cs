/*
 * Abstract holder for shared static name strings: an undefined marker, before-float and
 * footnote-separator names.
 */
namespace ibex4.logical;

internal abstract class XSLClass
{
  protected XSLClass()
  {
  }

  public static string UNDEFINED = "undefined";
  public static string XSL_BEFORE_FLOAT = "xsl-before-float";
  public static string XSL_FOOTNOTE_SEPARATOR = "xsl-footnote-separator";
}
