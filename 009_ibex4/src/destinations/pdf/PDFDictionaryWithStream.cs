/*
 * A PDF dictionary that can carry a stream body, built up in memory through append calls. When
 * written, it first settles the body's final bytes, compressing them with Flate unless compression
 * is off globally or for this object. This comes first because the Length entry must be in the
 * dictionary before the dictionary is written. It then writes the dictionary and the stream
 * through the rendering context, which may encrypt the stream. An object whose content was never
 * created is written as a plain dictionary.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.helpers;
using System.IO;


namespace ibex4.destinations.pdf
{
    class PDFDictionaryWithStream : PDFDictionary
    {
        // The content section of a PDF dictionary if present. 
        protected MemoryStream _content;
        /// <summary>
        /// Set only by the two-argument constructor; when true the body is always stored
        /// uncompressed.
        /// </summary>
        private bool _never_compress;

        public PDFDictionaryWithStream(FPDFObjectNum number)
            : base(number)
        {
        }

        public PDFDictionaryWithStream(FPDFObjectNum number, bool never_compress)
            : base(number)
        {
            _never_compress = never_compress;
        }

        /// <summary>
        /// Creates an empty stream on first use. After this call contentIsNull returns false, so
        /// the object will write a stream even if nothing is appended.
        /// </summary>
        public MemoryStream getContent()
        {
            if (_content == null)
            {
                initContent();
            }
            return _content;
        }

        public override void writeAsPDF(FRenderingContext rc)
        {
            rc.openObject(getNumber());

            byte[] data = null;
            if (!contentIsNull())
            {
                // Need the Length to write out the map so must turn compression on or off early in all cases
                data = compressIfNeeded(rc, this, _content);
            }

            rc.startMap();
            writeOutTheEntriesInTheMap(rc);
            rc.endMap();

            if (!contentIsNull())
            {
                rc.startStream();
                rc.writeStreamPotentiallyEncrypted(this, data);
                rc.endStream();
            }

            rc.closeObject();
        }

        protected virtual bool contentIsNull()
        {
            return _content == null;
        }

        public void initContent()
        {
            if (_content == null)
            {
                _content = new MemoryStream();
            }
        }

        public void append(byte[] bytes)
        {
            if (_content == null)
            {
                initContent();
            }
            ByteHelper.write(_content, bytes);
        }

        public PDFDictionaryWithStream append(string s)
        {
            if (_content == null)
            {
                initContent();
            }
            ByteHelper.write(_content, s);
            return this;
        }

        /// <summary>
        /// A raw body gets Length equal to the stream's byte count. A compressed body gets its
        /// compressed size as Length plus a FlateDecode Filter, so a 1000-byte body that deflates
        /// to 300 bytes gets Length 300.
        /// </summary>
        protected byte[] compressIfNeeded(FRenderingContext rc, PDFDictionary map, MemoryStream stream)
        {
            // If compression is off or never wanted for this PDFDictionary we just make len = the length of the stream
            if (_never_compress || false == FLogicalPage.getCompressed())
            {
                long len = 0;
                if (stream != null)
                {
                    len = stream.Length;
                }
                addEntry(Names.LENGTH, new PrimitiveInteger(len));
                if (stream == null)
                {
                    return null;
                }
                return stream.ToArray();
            }

            var compressedData = Flate.compress(stream.ToArray());
            addEntry(Names.LENGTH, new PrimitiveInteger(compressedData.Length));
            addEntry(Names.FILTER, Names.FLATEDECODE);
            return compressedData;
        }
    }
}
