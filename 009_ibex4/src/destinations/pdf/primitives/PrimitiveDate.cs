/*
 * Builds a PDF date string of the form D:YYYYMMDDHHmmSS when constructed, from either the current
 * local time or a given DateTime. writeAsPDF writes it as a string through the context, which may
 * encrypt it for the containing object. Only the constructor that takes a date appends a time
 * zone.
 */
using System;
using System.Text;
using ibex4.destinations.pdf;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.primitives
{
	class PrimitiveDate: Primitive
	{
		protected StringBuilder _contents;

		public PrimitiveDate( PDFObject container)
			: base( container)
		{
			DateTime dt = DateTime.Now;

			_contents = new StringBuilder("D:");
			appendZeroFilled( _contents, dt.Year, 4);
			appendZeroFilled( _contents, dt.Month, 2);
			appendZeroFilled( _contents, dt.Day, 2);
			appendZeroFilled( _contents, dt.Hour, 2);
			appendZeroFilled( _contents, dt.Minute, 2);
			appendZeroFilled( _contents, dt.Second, 2);
		}

		public PrimitiveDate( PDFObject container, DateTime specified_date)
			: base( container)
		{
			_contents = new StringBuilder("D:");
			appendZeroFilled( _contents, specified_date.Year, 4);
			appendZeroFilled( _contents, specified_date.Month, 2);
			appendZeroFilled( _contents, specified_date.Day, 2);
			appendZeroFilled( _contents, specified_date.Hour, 2);
			appendZeroFilled( _contents, specified_date.Minute, 2);
			appendZeroFilled( _contents, specified_date.Second, 2);

            // The zone is the local machine's UTC offset for that date, and only its Hours part is
            // used: zero gives "Z" and minus five hours gives "-05'00'".
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(specified_date);
            int zoneoffset = offset.Hours;

			if (zoneoffset == 0)
			{
				_contents.Append("Z");
			}
			else
			{
				if (zoneoffset < 0)
				{
					_contents.Append("-");
				}
				else
				{
					_contents.Append("+");
				}
				appendZeroFilled( _contents, Math.Abs(zoneoffset), 2);
				_contents.Append("'00'"); // Yeah - I let offsets that aren't whole hours affect the hour value.
			}
		}

        /// <summary>
        /// Left-pads with zeros up to minLen without ever truncating: month 7 with length 2 gives
        /// "07", and a value already longer than minLen is written unchanged.
        /// </summary>
        private void appendZeroFilled(StringBuilder buff, int baseval, int minLen)
		{
			string s = Convert.ToString(baseval, ByteHelper.NZFormat);
			int diff = minLen - s.Length;
			for (int j=0; j<diff; j++)
			{
				buff.Append("0");
			}
			buff.Append(s);
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			if (_contents != null)
			{
				int fallback_font_handle = rc.getFallbackFontHandle();
				FRun run = new FRun( 12.0f, fallback_font_handle, 0);
				run.convertStringToLetters( rc, _contents, fallback_font_handle);
				// The containing object given to the constructor is passed along so the string can
				// be encrypted for that object.
				rc.writePotentiallyEncryptedString( getContainingObject(), _contents);
			}
		}
	}
}
