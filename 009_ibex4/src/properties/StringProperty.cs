using ibex4.constants;
using ibex4.renderer;
namespace ibex4.properties {
	/// <summary>
	/// Base class for all properties which are strings.
	/// </summary>
	abstract internal class StringProperty : Property {
		public StringProperty(FRenderingContext rc) : base (rc) {
			_type = EPropertyType.strng; 
		}
		public StringProperty(EPropertyType type, string specified) : base (type, specified) {
		}

		/// <summary>
		/// String results from the parser stay as text and are not converted into lengths.
		/// </summary>
		public override bool getParseResultsShouldBeNumeric() {
			return false;
		}
	}
}
