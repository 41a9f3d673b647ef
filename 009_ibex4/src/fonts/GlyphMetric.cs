/*
 * Stores one glyph's metrics (advance width, left side bearing and an offset) along with the
 * Unicode code points that map to it; plain setters and getters store and return these values
 * without checks.
 */
using ibex4.formattingobjects;

namespace ibex4.fonts;

class GlyphMetric
{
	private int _advanceWidth;

	private int _leftSideBearing;

	private int _offset;

	//http://partners.adobe.com/public/developer/opentype/index_glyph.html      
	/// <summary>
	/// Complete Unicode set for this glyph
	/// </summary>
	public ExtendedList<int> m_unicodeCodes = new();

	/// <summary>
	/// Adds a code point to this glyph's list, so several code points can share one glyph.
	/// </summary>
	public void addUnicode(int unicodeCode)
	{
		m_unicodeCodes.push_back(unicodeCode);
	}

	public int getWidth()
	{
		return _advanceWidth;
	}

	public void setWidth(int n)
	{
		_advanceWidth = n;
	}

	public void setLSB(int n)
	{
		_leftSideBearing = n;
	}

	public int getLSB()
	{
		return _leftSideBearing;
	}

	public int getOffset()
	{
		return _offset;
	}

	public void setOffset(int offset)
	{
		_offset = offset;
	}
}
