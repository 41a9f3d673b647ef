namespace ibex4.svg {

	/// <summary>
	/// One part of a Css selector
	/// </summary>
	internal class SelectorPart {
			/// <summary>
			/// Any of these may be empty; each non-empty field counts once toward specificity.
			/// </summary>
			public string type_name;				// Element type for css selectors
		public string class_name;				// Style name for css selectors
			public string id;							// Identifier for css selectors
	}
}
