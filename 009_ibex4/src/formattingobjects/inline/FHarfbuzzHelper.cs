/*
 * Supplies HarfBuzz fonts for text shaping, keyed by font file path and cached in static state
 * shared by every instance. GetCachedFont maps a rendering-context font handle to a composite
 * logical font. It then returns the cached HarfBuzz font for that font's source file, or loads the
 * file, builds a face and a scaled font, and stores the result. Cache reads and writes happen
 * inside one static lock. The nested SafeHarfBuzzExtensions builds a blob from a stream by copying
 * it into unmanaged memory.
 */
using ibex4.bidi;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.fonts;
using ibex4.fonts;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ibex4.utils.columnwidthcalcs;
using ibex4.collections;

namespace ibex4.formattingobjects.inline {
    class FHarfbuzzHelper {
        /// <summary>
        /// Scale passed to SetScale for both axes of each font loaded here.
        /// </summary>
        public const int FontScale = 11520;

        FRenderingContext rc;

        /// <summary>
        /// Maps a font source file path to its HarfBuzz font. A failed load adds no entry, so a
        /// later call tries the file again.
        /// </summary>
        static ExtendedMap<string, HarfBuzzSharp.Font> FontsInMemory = new ExtendedMap<string, HarfBuzzSharp.Font>();
        static readonly object LockObj = new object();

        static ExtendedList<FileStream> Eternals = new ExtendedList<FileStream>();


        public FHarfbuzzHelper(FRenderingContext InRc) {
            rc = InRc;
        }

        public HarfBuzzSharp.Font GetCachedFont(int FontHandle) {
            lock (LockObj) {

            ILogicalFont fLogicalFont = rc.getFont(FontHandle);
            FLogicalCompositeFont font = fLogicalFont as FLogicalCompositeFont;
            // Only composite logical fonts carry a source file to shape from; any other font is
            // logged and yields null.
            if (font == null) {
                Logger.getLogger().info("Cannot shape text with font \"" + fLogicalFont.getBaseFont() + "\"");
                return null;
            }

            string data = font.getSourceFileName();


            if (FontsInMemory.ContainsKey(data)) {
                return FontsInMemory[data];
            }

            try {
                using (HarfBuzzSharp.Blob blob = HarfBuzzSharp.Blob.FromFile(data)) {
                    using (HarfBuzzSharp.Face face = new HarfBuzzSharp.Face(blob, 0)) {
                        HarfBuzzSharp.Font hbFont = new HarfBuzzSharp.Font(face);
                        hbFont.SetScale(FontScale, FontScale);


                        FontsInMemory[data] = hbFont;
                        return hbFont;
                    }
                }
            }
            catch (Exception e) {
                Logger.getLogger().severe("Exception loading font \"" + 
                    data + "\" "+ e.Message);
                return null;
            }

            }
        }

        public static class SafeHarfBuzzExtensions {

            public static HarfBuzzSharp.Blob SafeFromStream(Stream stream) {
                // Read stream into byte array
                using (MemoryStream ms = new MemoryStream()) {
                    stream.CopyTo(ms);
                    byte[] bytes = ms.ToArray();

                    // Allocate unmanaged memory
                    nint ptr = Marshal.AllocHGlobal(bytes.Length);
                    Marshal.Copy(bytes, 0, ptr, bytes.Length);

                    // Create HarfBuzz blob from unmanaged pointer
                    return new HarfBuzzSharp.Blob(ptr, bytes.Length, HarfBuzzSharp.MemoryMode.ReadOnly,
                        () => Marshal.FreeHGlobal(ptr)); // cleanup
                }
            }

        }

    }
}
