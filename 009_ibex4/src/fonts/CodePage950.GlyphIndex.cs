using ibex4.collections;
using ibex4.formattingobjects;

namespace ibex4.fonts;

/// <summary>
/// Subset of Windows-codepage 950 (used as prototype for serval fonts)
/// </summary>
public abstract partial class CodePage950
{
	static ExtendedMap<int, int> _unicode_to_glyph_index = new();
	/// <summary>
	/// Code points with no entry in the map return glyph index 0 rather than throwing.
	/// </summary>
	public static int getGlyphIndex(int code_point)
	{
		if (_unicode_to_glyph_index.ContainsKey(code_point))
		{
			return _unicode_to_glyph_index[code_point];
		}
		else
		{
			return 0;
		}
	}
}
