/*
 * Builds an XSL-FO document that lists every font name in the font database, with one table per
 * name showing the files, the font shorthand and a rendered sample for each variant present. The
 * constructor initialises a font finder and keeps its database. WriteListTo then writes the page
 * setup, walks the names in sorted order, and for each one that matches calls StartTable and then
 * WriteFontRow before closing the table itself. Every piece of output goes through Write, one line
 * per call, to the caller's TextWriter.
 */
namespace ibex4.fontdatabase {
    using System;
    using System.IO;


    /// <summary>
    ///     This class writes an XSL-FO summary out to the specified text writer,
    ///     listing all the known fonts and their file names.
    ///     Constructing it initialises the font finder, which has
    ///     the side effect of loading all the fonts too.
    /// </summary>
    public class FontDatabaseLister {
        /// <summary>
        /// Read from the finder only after init has run, because init is what creates the database.
        /// </summary>
        private readonly FFontDatabase m_db;

        /// <summary>
        /// Owned by the caller; this class flushes it but never closes it.
        /// </summary>
        private readonly TextWriter m_writer;

        /// <summary>
        /// A null finder is replaced by a new one with no extra search paths, so only the platform
        /// default font directories are scanned.
        /// </summary>
        public FontDatabaseLister(TextWriter writer, FontFinder finder) {
            if (finder == null) {
                finder = new FontFinder();
            }

            // Loads the built-in fonts and scans the search paths; a finder that is already
            // initialised returns at once, so passing one in avoids scanning twice.
            finder.init();

            m_writer = writer;


            m_db = finder.getDB();
        }

        ///<summary>
        ///    Writes XSL-FO relating to all known fonts, showing which
        ///    records (if any) exist for regular, bold, italic and bolditalic variants
        ///    of each font.
        ///    For each variant shows the file name(s), the font shorthand used,
        ///    and a sample rendered in its own typeface so you can see if the font
        ///    really is installed or not.
        ///</summary>
        ///<param name="pattern">Limits the extracted fonts to only those that match</param>
        public void WriteListTo(string pattern) {
            // The pattern is lowercased once here and compared against lowercased names, so the
            // match ignores case: "Arial" matches "arial unicode ms".
            string matching = pattern;
            if (matching != null) {
                matching = matching.ToLower();
            }


            // The page sequence names several families so that the labels and file names can show
            // non-Latin characters whichever of those fonts is installed.
            Write("<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\" >");

            Write("  <fo:layout-master-set>");
            Write("     <fo:simple-page-master master-name=\"page\" page-width=\"297mm\" page-height=\"210mm\" >");
            Write("     \t<fo:region-body margin=\"0.5in\" region-name=\"body\"/>");
            Write("     </fo:simple-page-master>");
            Write("  </fo:layout-master-set>");
            Write("  <fo:page-sequence master-reference=\"page\" font-family=\"'arial unicode ms',arial,'ms mincho',sans-serif\">");
            Write("  <fo:flow flow-name=\"body\">");

            // The heading shows the pattern as given, not lowercased.
            Write((pattern != null) ? ("<fo:block space-before='3mm' space-after='3mm'>fonts matching pattern '" + pattern + "' </fo:block>") : "<fo:block space-before='3mm' space-after='3mm'>all available fonts</fo:block>");

            if (m_db == null) {
                return;
            }

            // Now sort the things by alpha order
            var sortedFontMap = m_db.getAll();
            // The database map is copied into a SortedDictionary so that the tables come out
            // alphabetically by key, ordered by the default string comparer.
            var sortedDict = new System.Collections.Generic.SortedDictionary<string, FontList>();
            foreach (var kvp in sortedFontMap) {
                sortedDict.Add(kvp.Key, kvp.Value);
            }
            var sortedList = sortedDict; // now sorted

            foreach (var kvp in sortedList) {
                string fonttoprint = kvp.Key;
                // Names go into XML text, so an ampersand must become an entity: "a&b" is written
                // as "a&amp;b".
                if (fonttoprint.IndexOf("&") > -1) {
                    fonttoprint = fonttoprint.Replace("&", "&amp;");
                }

                string lowerCase = fonttoprint.ToLower();
                // A null pattern lists every name; otherwise the name must contain the pattern as
                // a substring.
                if ((pattern == null) || ((lowerCase != null) && (lowerCase.IndexOf(matching) > -1))) {
                    FontList list = kvp.Value;
                    // StartTable opens the table, its body and the header row, and WriteFontRow
                    // adds the variant rows; the two closing tags below must follow in this order
                    // to keep the XML well formed.
                    StartTable(list, fonttoprint);
                    WriteFontRow(list, fonttoprint);
                    Write("</fo:table-body>");
                    Write("</fo:table>");
                }
            }

            Write("    </fo:flow>");
            Write("  </fo:page-sequence>");
            Write("</fo:root>");
            Flush();
        }

        /// <summary>
        ///     Writes the table header for one font family,
        ///     followed by rows for its variants.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="name"></param>
        private void StartTable(FontList list, string name) {
            // There are five columns: family name, variant letter, files, usage and example, with
            // widths adding up to 100%.
            Write("<fo:table border='.2pt solid black' space-after='3mm' keep-together='always'>");
            Write("<fo:table-column column-width='15%'/>");
            Write("<fo:table-column column-width='5%'/>");
            Write("<fo:table-column column-width='30%'/>");
            Write("<fo:table-column column-width='25%'/>");
            Write("<fo:table-column column-width='25%'/>");
            Write("<fo:table-body>");
            Write("<fo:table-row keep-together='always'>");
            // The name cell spans five rows, which is the header row plus room for all four
            // variant rows.
            Write("<fo:table-cell number-rows-spanned='5' display-align='center' padding='3pt'>");
            Write("<fo:block text-align='center' display-align='center'>" + name + "<fo:block/>");
            Write("</fo:block>");
            Write("</fo:table-cell>");

            Write("<fo:table-cell padding='2pt'>");
            Write("<fo:block></fo:block>");
            Write("</fo:table-cell>");
            Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
            Write("<fo:block>file(s)</fo:block>");
            Write("</fo:table-cell>");
            Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
            Write("<fo:block>usage</fo:block>");
            Write("</fo:table-cell>");
            Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
            Write("<fo:block>example</fo:block>");
            Write("</fo:table-cell>");
            Write("</fo:table-row>");
        }

        /// <summary>
        ///     Writes one row in the table for each
        ///     subvariant of the font that is present.
        /// </summary>
        /// <param name="fontFamilyName"></param>
        /// <param name="name"></param>
        private void WriteFontRow(FontList fontFamilyName, string name) {
            // Each variant row builds a CSS-style font shorthand, for example "10pt arial" or
            // "10pt 'times new roman'", with quotes added when the name holds a space. The same
            // string is printed in the usage column and used as the font of the example cell, so
            // the sample renders in that face only if the font really resolves.
            if (fontFamilyName.roman != null) {
                string ourfontRoman = "10pt ";
                if (name.IndexOf(" ") > -1) {
                    ourfontRoman = ourfontRoman + "'" + name + "'";
                } else {
                    ourfontRoman += name;
                }

                Write("<fo:table-row keep-together='always'>");
                // A small italic letter labels the variant: r, b, i or bi.
                Write("<fo:table-cell font=\"italic 9pt times\" padding=\"2pt\"><fo:block text-align=\"right\">r</fo:block></fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                writeFileNames(fontFamilyName.roman);
                Write("</fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                Write("<fo:block>" + ourfontRoman + "</fo:block>");
                Write("</fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                Write("<fo:block font=\"" + ourfontRoman + "\">" + ourfontRoman + "</fo:block>");
                Write("</fo:table-cell>");
                Write("</fo:table-row>");
            }

            // The bold row repeats the roman pattern with a "bold " prefix in the shorthand.
            if (fontFamilyName.bold != null) {
                Write("<fo:table-row keep-together='always'>");
                string bold = "bold 10pt ";
                if (name.IndexOf(" ") > -1) {
                    bold = bold + "'" + name + "'";
                } else {
                    bold += name;
                }

                Write("<fo:table-cell font=\"italic 9pt times\" padding=\"2pt\"><fo:block text-align=\"right\">b</fo:block></fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                writeFileNames(fontFamilyName.bold);
                Write("</fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                Write("<fo:block>" + bold + "</fo:block>");
                Write("</fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                Write("<fo:block font=\"" + bold + "\">" + bold + "</fo:block>");
                Write("</fo:table-cell>");
                Write("</fo:table-row>");
            }

            // The italic row uses an "italic " prefix.
            if (fontFamilyName.italic != null) {
                Write("<fo:table-row keep-together='always'>");
                string ourfontItalic = "italic 10pt ";
                if (name.IndexOf(" ") > -1) {
                    ourfontItalic = ourfontItalic + "'" + name + "'";
                } else {
                    ourfontItalic += name;
                }

                Write("<fo:table-cell font=\"italic 9pt times\" padding=\"2pt\"><fo:block text-align=\"right\">i</fo:block></fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                writeFileNames(fontFamilyName.italic);
                Write("</fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                Write("<fo:block>" + ourfontItalic + "</fo:block>");
                Write("</fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                Write("<fo:block font=\"" + ourfontItalic + "\">" + ourfontItalic + "</fo:block>");
                Write("</fo:table-cell>");
                Write("</fo:table-row>");
            }

            // The bold italic row puts "bold italic" before the size, the order the shorthand
            // expects.
            if (fontFamilyName.bolditalic != null) {
                Write("<fo:table-row keep-together='always'>");
                string ourfontBoldItalic = "bold italic 10pt ";
                if (name.IndexOf(" ") > -1) {
                    ourfontBoldItalic = ourfontBoldItalic + "'" + name + "'";
                } else {
                    ourfontBoldItalic += name;
                }

                Write("<fo:table-cell font=\"italic 9pt times\" padding=\"2pt\"><fo:block text-align=\"right\">bi</fo:block></fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                writeFileNames(fontFamilyName.bolditalic);
                Write("</fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                Write("<fo:block>" + ourfontBoldItalic + "</fo:block>");
                Write("</fo:table-cell>");
                Write("<fo:table-cell border='.2pt solid black' padding='2pt'>");
                Write("<fo:block font=\"" + ourfontBoldItalic + "\">" + ourfontBoldItalic + "</fo:block>");
                Write("</fo:table-cell>");
                Write("</fo:table-row>");
            }
        }

        /// <summary>
        ///     This writes the name (or path) of the file
        ///     for a single type face, eg "arial bold" or "times"
        /// </summary>
        /// <param name="entry"></param>
        private void writeFileNames(FontDatabaseEntry entry) {
            Write("<fo:block>");
            // Only truetype and type1 entries carry file names; any other type leaves the block
            // empty.
            switch (entry.type) {
                case constants.font_type.truetype:
                    Write(entry.filename);
                    // Entries from a .ttc collection are loaded with indexes starting at 1, so
                    // they show as "file.ttc[2]", while plain .ttf entries have index 0 and show
                    // only the path.
                    if (entry.truetype_collection_index != 0) {
                        Write("[" + entry.truetype_collection_index.ToString() + "]");
                    }

                    break;
                case constants.font_type.type1:
                    // A type1 face has two files; the empty block between them puts the second
                    // path on its own line.
                    Write(entry.filename + "<fo:block/>" + entry.filename_pfm);
                    break;
                // Built-in fonts have no file, so the cell stays empty.
                case constants.font_type.builtin:
                    break;
                default:
                    break;
            }

            Write("</fo:block>");
        }

        private void Write(string text) {
            // Text is written exactly as given, so callers must escape anything that is not valid
            // XML; only the ampersand in names is escaped.
            m_writer.WriteLine(text);
        }

        private void Flush() {
            // Called once at the end of WriteListTo so that a buffered writer hands over the whole
            // document.
            m_writer.Flush();
        }
    }
}
