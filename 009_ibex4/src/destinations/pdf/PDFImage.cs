/*
 * Holds one image's raw bytes and the properties needed to describe it in a PDF: pixel and Mps
 * size, bits per component, a colour space as both an int and a Name, a filter Name, a name and a
 * file name, plus a dictionary for entries specific to the image. Callers fill it through the
 * setters and read it back through the getters. Nothing is checked, and only two values are
 * derived: the Mps size from the pixel setters and the PDF Name from setName.
 */
using System;

using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;

namespace ibex4.destinations.pdf
{

	// This class is responsible for "holding" the image that will be written out to the PDF file 
	internal class PDFImage
	{
		private int widthMps = 0;
		private int heightMps = 0;
		private int widthPixels = 0;
		private int heightPixels = 0;
		private int bitsPerComponent;
		private int colorSpace;
		private String name = null;
		private String fileName = null;

		// optimization:
		private Name pdfName = null;
		private Name colorSpaceName = null;

		/// <summary>
		/// Public and created empty, so extra entries can be added to it directly without a setter.
		/// </summary>
		public PDFDictionary specificDictionary = new PDFDictionary();


		// ---------------------------------------
		// Getters:
		// ---------------------------------------

		// secondary optimisation:
                private Name filter = null;

		public void setColorSpaceName(Name n)
		{
			this.colorSpaceName = n;
		}

        private byte[] data;

        public Name getColorSpaceName()
		{
			return this.colorSpaceName;
		}

		public void setData(byte[] d)
		{
			this.data = d;
		}

		public void setName(String s)
		{
			this.name = s;
			// The PDF Name is built here, so getPDFName returns null until setName has been called
			// and afterwards matches the last name set.
			this.pdfName = new Name(this.name);
		}

		public void setFileName(String s)
		{
			this.fileName = s;
		}

		public String getName()
		{
			return this.name;
		}

		public int getWidthMps()
		{
			return this.widthMps;
		}

		public int getHeightMps()
		{
			return this.heightMps;
		}

		public int getBitsPerComponent()
		{
			return this.bitsPerComponent;
		}

        public void setHeightPixels(int h)
        {
            this.heightPixels = h;
            // The Mps height is the pixel count times 1000, e.g. 480 pixels gives 480000; a later
            // setHeightMps call overrides it.
            setHeightMps(h * 1000);

        }

        public void setWidthPixels(int w)
        {
            this.widthPixels = w;
            setWidthMps(w * 1000);
        }

        public void setHeightMps(int h)
		{
			this.heightMps = h;
		}

		public void setWidthMps(int w)
		{
			this.widthMps = w;
		}

		
		public int getHeightPixels()
		{
			return this.heightPixels;
		}

		public int getWidthPixels()
		{
			return this.widthPixels;
		}

        public byte[] getData()
        {
            return data;
        }

		public void setFilter(Name f)
		{
			this.filter = f;
		}

		public Name getFilter()
		{
			return this.filter;
		}

		public void setColorSpace(int i)
		{
			this.colorSpace = i;
		}

		public int getColorSpace()
		{
			return this.colorSpace;
		}

		public void setBitsPerSample(int n)
		{
			this.bitsPerComponent = n;
		}

		public Name getPDFName()
		{
			return pdfName;
		}
	}
}
