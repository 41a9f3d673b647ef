/*
 * Base for PDF stream dictionaries that are referred to by a resource name, such as images. Each
 * instance gets a distinct name when it is built and records whether it has been written to the
 * file. Subclasses report whether they use fonts, and they may override the name prefix and the
 * pattern, shading, nested image and dependent object lookups, which default to null.
 */
namespace ibex4.destinations.pdf
{
	using ibex4.collections;
	using ibex4.destinations.pdf.primitives;
	using ibex4.formattingobjects;
	using ibex4.interfaces;
	using ibex4.renderer;
	using ibex4.utils.helpers;

	abstract class XObject: PDFDictionaryWithStream, IWriteOnce, ANamedPDFObject
	{
		public XObject( FRenderingContext InRc, FPDFObjectNum number)
			: base ( number )
		{
			rc = InRc;
			// getPrefixForUniqueName is virtual and is called from the base constructor, so an
			// override runs before the subclass constructor body. The context's counter is
			// post-incremented: with counter 3 and the default prefix the name is "im3", and the
			// next XObject gets 4.
			string nameString = this.getPrefixForUniqueName() + System.Convert.ToString( rc.ImageNumberCounter++, ByteHelper.NZFormat );
			_public_name = new Name( nameString);
		}

		protected abstract bool getUsesFonts();

		protected ExtendedList<object> _additionalObjects;

		public virtual string getPrefixForUniqueName()
		{
			return "im";
		}

		public string getUsersName()
		{
			return usersName;
		}

		public void setUsersName(string n)
		{
			usersName = n;
		}

		public Name getName()
		{
			return _public_name;
		}

		public string getNamedPDFObjectName()
		{
			return _public_name.getValue();
		}

		public bool getHasBeenWrittenToFile()
		{
			return _written;
		}

		public void setWrittenToFile( bool b)
		{
			_written = b;
		}

		public virtual XObject getDependendentObject()
		{
			return null;
		}

		public virtual ExtendedList<object> getPatternPDFObjects()
		{
			return null;
		}

		public virtual ExtendedList<object> getShadingPDFObjects()
		{
			return null;
		}

		public virtual ExtendedList<object> getNestedImagePDFObject()
		{
			return null;
		}

		/// <summary>
		/// The list is created on first use, so getAdditionalObjects returns null until something
		/// has been added.
		/// </summary>
		public void addAdditionalObject( object obj)
		{
			if (_additionalObjects == null)
			{
				_additionalObjects = new ExtendedList<object>();
			}
			_additionalObjects.push_back( obj);
		}

		public ExtendedList<object> getAdditionalObjects()
		{
			return _additionalObjects;
		}

		private bool _written;
		private string usersName;
		Name _public_name;

		public FRenderingContext rc;
	}
}
