/*
 * Keeps the glyph mappings of a font subset, indexed three ways: by new (subset) glyph index in
 * sorted order, by Unicode value and by original glyph index. Each add stores the same Mapping
 * object in every index. Lookups return NOMAP (-1) when a key is missing.
 */
using ibex4.collections;
using ibex4.utils;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.fonts
{
	internal class Mappings
	{
		private IbexSortedList _sortedByNewIndex		= new IbexSortedList();
		private ExtendedMap<object, object> _mappingsByUnicode	= new ExtendedMap<object, object>();
		private ExtendedMap<object, object> _mappingsByOriginalGlyphIndex 
			= new ExtendedMap<object, object>();
		public	static readonly int NOMAP				= -1;
        private bool _containsUnicodeZero;

        public void add(Mapping mapping)
		{
			if (mapping != null) 
			{
				_sortedByNewIndex[mapping.newGlyphIndex] = mapping;
				_mappingsByOriginalGlyphIndex[mapping.originalGlyphIndex] = mapping;
                // Only the first mapping with Unicode 0 enters the Unicode index; later ones stay
                // reachable by glyph index only. Any other Unicode value overwrites an earlier
                // mapping with the same value.
                if (mapping.unicode == 0)
                {
                    if ( !_containsUnicodeZero)
                    {
                        _mappingsByUnicode[mapping.unicode] = mapping;
                        _containsUnicodeZero = true;
                    }
                }
                else
                {
                    _mappingsByUnicode[mapping.unicode] = mapping;
                }
			}
		}

		/// <summary>
		/// The new index is the current count, so with indexes 0 to 4 present the added glyph gets
		/// 5. The unicode argument is not stored; the mapping is recorded with Unicode 0.
		/// </summary>
		public void add(int originalGlyphIndex, int unicode)
		{
			Mapping mapping			= new Mapping();
			mapping.newGlyphIndex	= _sortedByNewIndex.Count;
			mapping.originalGlyphIndex	= originalGlyphIndex;
			mapping.unicode			= 0;
            add(mapping);
		}
		
		/// <summary>
		/// Keys come in ascending new-index order from the sorted list.
		/// </summary>
		public System.Collections.IEnumerator getNewIndexIterator()
		{
			return _sortedByNewIndex.Keys.GetEnumerator();
		}
		
		public int size()
		{
			return _sortedByNewIndex.Count;
		}
		
		public int getOldIndex(int newInt)
		{
			Mapping m = (Mapping) _sortedByNewIndex[newInt];
			if (m == null)
			{
				return NOMAP;
			}
			return m.originalGlyphIndex;
		}

		public int getNewIndex(int originalIndex)
		{
			Mapping m = (Mapping) _mappingsByOriginalGlyphIndex[originalIndex];
			if (m == null)
			{
				return NOMAP;
			}
			return m.newGlyphIndex;
		}
		
		public int getNewIndexFromUnicode(int unicode)
		{	
			Mapping m = (Mapping) _mappingsByUnicode[unicode];
			if (m == null)
			{
				return NOMAP;
			}
			return m.newGlyphIndex;
		}
		
		/// <summary>
		/// Same lookup as getNewIndex, through the original-glyph index.
		/// </summary>
		public int getNewIndexFromOriginalIndex(int originalGlyphIndex)
		{	
			Mapping m = (Mapping) _mappingsByOriginalGlyphIndex[originalGlyphIndex];
			if (m == null)
			{
				return NOMAP;
			}
			return m.newGlyphIndex;
		}
		
		public Mapping getMappingFromNewIndex(int newInt)
		{
			return (Mapping) _sortedByNewIndex[newInt];
		}
		
		public bool containsOldGlyph(int old)
		{
			return _mappingsByOriginalGlyphIndex.ContainsKey(old);
		}
	}
}
