/*
 * Gathers the fonts that writable objects report into a map keyed by font, so each font appears
 * once however often it is used. makeDictionary turns the keys into a font dictionary.
 * writeUnwrittenFontsToObjectList adds the physical font for each entry to the catalog.
 */
using ibex4.collections;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.logical;

internal class UsedFontCollection
{
	ExtendedMap<object, object> _fonts = new ExtendedMap<object, object>();

	public void addFontsUsedByObjects(FRenderingContext rc, destinations.pdf.ListOfWritables writables)
	{
		if (writables == null || writables.Count == 0)
		{
			return;
		}
		foreach (var it in writables)
		{
			addFontsUsedByObject(rc, it);
		}
	}

	/// <summary>
	/// Objects that do not implement IEnumerateUsedFonts are ignored.
	/// </summary>
	public void addFontsUsedByObject(FRenderingContext rc, object obj)
	{
		if (obj == null)
		{
			return;
		}
		if (obj is IEnumerateUsedFonts)
		{
			((IEnumerateUsedFonts)obj).getFonts(rc, _fonts);
		}
	}

	public bool isEmpty()
	{
		return _fonts.Count == 0;
	}

	public FPrimitiveDictionary makeDictionary(FRenderingContext rc)
	{
		var a = new ibex4.formattingobjects.ExtendedList<object>();
		foreach (var it in _fonts)
		{
			a.push_back(it.Key);
		}
		return FontDictionaryFactory.make(a, rc);
	}

	public void writeUnwrittenFontsToObjectList(FRenderingContext rc)
	{
		foreach (var pair in _fonts)
		{
			var lf = (ILogicalFont)pair.Value;
			var pf = rc.getPhysicalFontFromLogicalFont(rc, lf);
			rc.getCatalog().addFont(pf);
		}
	}

	public int size()
	{
		return _fonts.Count;
	}

	/// <summary>
	/// Assigning through the indexer replaces an existing entry, so adding a font twice still
	/// leaves one entry.
	/// </summary>
	public void addFont(ILogicalFont f)
	{
		_fonts[f] = f;
	}

	public void addFont(ILogicalFontRO f)
	{
		_fonts[f] = f;
	}

	public ExtendedMap<object, object> getMap()
	{
		return _fonts;
	}
};
