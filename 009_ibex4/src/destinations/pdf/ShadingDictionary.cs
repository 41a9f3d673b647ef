/*
 * Shading dictionary whose resource name is "sh" followed by its object number, for example 12
 * gives sh12.
 */
using ibex4.destinations.pdf.primitives;
using System.Text;

namespace ibex4.destinations.pdf
{
  class ShadingDictionary : PDFDictionary
  {
    public Name getName()
    {
      StringBuilder sb = new StringBuilder("sh");
      sb.Append(getNumber().Value);
      return new Name(sb.ToString());
    }
  }
}
