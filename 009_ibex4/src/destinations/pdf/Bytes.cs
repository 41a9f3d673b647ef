/*
 * Holds fixed byte sequences for PDF syntax tokens. Each one is converted once from its string by
 * ByteHelper.getBytes when the class is first used, so writers can emit delimiters, references and
 * stream or dictionary markers without converting them again.
 */
namespace ibex4.destinations.pdf {
  class Bytes {
	public static readonly byte[] SPACE = ibex4.utils.helpers.ByteHelper.getBytes(" ");
	public static readonly byte[] REF = ibex4.utils.helpers.ByteHelper.getBytes(" R");
	/// <summary>
	/// Despite the name, this is a space followed by a newline, not a carriage return.
	/// </summary>
	public static readonly byte[] CR = ibex4.utils.helpers.ByteHelper.getBytes(" \n");
	public static readonly byte[] OPEN_SQ = ibex4.utils.helpers.ByteHelper.getBytes("[");
	public static readonly byte[] CLOSE_SQ = ibex4.utils.helpers.ByteHelper.getBytes("]");
	public static readonly byte[] OPEN_ANGLE = ibex4.utils.helpers.ByteHelper.getBytes("<");
	public static readonly byte[] CLOSE_ANGLE = ibex4.utils.helpers.ByteHelper.getBytes(">");
	public static readonly byte[] OPEN_ROUND = ibex4.utils.helpers.ByteHelper.getBytes("(");
	public static readonly byte[] CLOSE_ROUND = ibex4.utils.helpers.ByteHelper.getBytes(")");
	public static readonly byte[] STREAM = ibex4.utils.helpers.ByteHelper.getBytes("stream\n");
	public static readonly byte[] END_STREAM = ibex4.utils.helpers.ByteHelper.getBytes("\nendstream\n");
	public static readonly byte[] MAP = ibex4.utils.helpers.ByteHelper.getBytes("<<\n");
	public static readonly byte[] END_MAP = ibex4.utils.helpers.ByteHelper.getBytes(">>\n");
  }

}
