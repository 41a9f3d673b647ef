namespace ibex4.destinations.pdf.primitives
{
	using ibex4.collections;
	using ibex4.renderer;

	/**
	 * A dictionary written directly as the value of an entry, such as << /F1 5 0 R >> under
	 * /Font, rather than as a numbered object.
	 */
	class FPrimitiveDictionary : Primitive
	{
		private ExtendedMap<Name, Primitive> _map = new ExtendedMap<Name, Primitive>();

		/// <summary>
		/// Adds an entry, replacing any with the same key; a null key or value leaves the
		/// dictionary unchanged.
		/// </summary>
		public FPrimitiveDictionary addEntry(Name key, Primitive value)
		{
			if (key == null || value == null)
				return this;
			_map[key] = value;
			return this;
		}

		/// <summary>
		/// Copies every entry of other into this dictionary, replacing entries with the same key.
		/// </summary>
		public void addAll(FPrimitiveDictionary other)
		{
			foreach (var entry in other._map)
			{
				_map[entry.Key] = entry.Value;
			}
		}

		public bool contains(Name key)
		{
			return _map.ContainsKey(key);
		}

		public bool getIsEmpty()
		{
			return _map.Count == 0;
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.startMap();
			foreach (var entry in _map)
			{
				entry.Key.writeAsPDF(rc);
				rc.space();
				entry.Value.writeAsPDF(rc);
				rc.cr();
			}
			rc.endMap();
		}
	}
}
