namespace ibex4.destinations.pdf.primitives
{
	using System.Text;
	using ibex4.renderer;

	/**
	 * A PDF string of ASCII text. Unencrypted it is a literal string such as (a \(b\)); with an
	 * encryptor it is encrypted with the key of its containing object and written in hex.
	 */
	class PrimitiveString : Primitive
	{
		protected string _value;
		private bool _asString = true;

		public PrimitiveString(PDFObject container, string value)
			: base(container)
		{
			_value = value ?? "";
		}

		/// <summary>
		/// With asString false the text is already PDF syntax (such as a prepared array) and is
		/// written as it stands.
		/// </summary>
		public PrimitiveString(PDFObject container, StringBuilder value, bool asString)
			: this(container, value.ToString())
		{
			_asString = asString;
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			if (!_asString)
			{
				rc.write(_value);
			}
			else if (rc.getEncryptor() != null)
			{
				// Encrypted bytes go out as hex, so the text itself is encrypted unescaped.
				rc.writePotentiallyEncryptedString(getContainingObject(), _value);
			}
			else
			{
				rc.writePotentiallyEncryptedString(getContainingObject(), escape(_value));
			}
		}

		/// <summary>
		/// Backslash and both parentheses are escaped so the text cannot end the literal string
		/// early.
		/// </summary>
		private static string escape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length + 8);
			foreach (char c in s)
			{
				if (c == '\\' || c == '(' || c == ')') sb.Append('\\');
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
