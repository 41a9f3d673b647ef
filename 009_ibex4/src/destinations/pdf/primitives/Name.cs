/*
 * Represents a PDF name, stored already escaped and without its leading slash; writeAsPDF and
 * FlattenToString put the slash back. Names are compared and sorted by that escaped text.
 */
namespace ibex4.destinations.pdf.primitives
{
	using System;
	using System.Text;

	using ibex4.destinations.pdf;
	using ibex4.renderer;
	using ibex4.utils.helpers;

	/**
	 * Represents a name in PDF.
	 * @version $Revision: 1.3.56.5 $
	 */
	class Name: Primitive, IComparable
	{
		private static readonly int MIN_VALID_CHAR = 33;
		private static readonly int MAX_VALID_CHAR = 126;
		private static readonly string illegals = " %()<>[]{}/#";

		private string _value;

		private Name()
		{}

		public Name( string name)
		{
			// A single leading slash is dropped, so "/Font" and "Font" give the same value.
			if (name.StartsWith("/"))
			{
				name = name.Substring(1, name.Length-1);
			}
			StringBuilder temp = new StringBuilder("");
			for (int j = 0; j < name.Length; j++)
			{
				char ch = name[j];
				// Characters outside 33 to 126, and the delimiter characters in illegals, become
				// '#' followed by their code in upper-case hex. So "My Name" becomes "My#20Name",
				// '#' becomes "#23" and 'é' (233) becomes "#E9".
				if (  (ch < MIN_VALID_CHAR) ||
					(ch > MAX_VALID_CHAR) ||
					(illegals.IndexOf(ch) > (-1))  )
				{
					temp.Append( '#' );
					temp.AppendFormat(ByteHelper.NZFormat, "{0:X}",(int)ch);
				}
				else
				{
					temp.Append( ch );
				}
			}
			_value = temp.ToString();

		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.write(SLASH);
			rc.write( _value);
		}

        private static readonly byte[] SLASH = ByteHelper.getBytes("/");

		public int compare(Name n)
		{
			return _value.CompareTo( n._value);
		}
		 

		public bool equals(string n)
		{
			if (_value == null)
			{
				return false;
			}
			return _value.Equals(n);
		}

		public bool equalsIgnoreCase(string arg)
		{
			if ((_value == null) || (arg == null))
			{
				return false;
			}
			// Both sides are lowered before comparing; a null on either side gives false.
			return (_value.ToLower().Equals(arg.ToLower()));
		}

		public string getValue()
		{
			return _value;
		}

	    #region IComparable Members

	    /// <summary>
	    /// A null or non-Name argument gives -1; otherwise the escaped values are compared.
	    /// </summary>
	    public int CompareTo(object o)
	    {
            if (o == null)
            {
                return -1;
            }

            if (! (o is Name))
            {
                return -1;
            }

            return _value.CompareTo(((Name)o)._value);
	    }

	    #endregion
	    #region IWriteableAsPDF Members

	    public override string FlattenToString()
	    {
	        return "/" + _value.ToString();
	    }

	    #endregion
	}
}
