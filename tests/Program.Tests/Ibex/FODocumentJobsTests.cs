/*
 * Renders XSL-FO strings to PDF bytes with FODocument and reads the result back with PdfPig,
 * checking text, page count, images, fonts, colours, bookmarks, encryption and SVG drawing.
 * Document wraps a flow body in one fixed page master, and Render passes its UTF-8 bytes to
 * generate and returns the PDF bytes. Some tests skip PdfPig and search the raw PDF text with
 * regular expressions; FontFile2 pulls one embedded font stream out of that text. The code-page
 * and DoesTextFit tests call the engine directly and draw no page.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ibex4;
using ibex4.fontdatabase;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Exceptions;
using UglyToad.PdfPig.Graphics.Colors;
using UglyToad.PdfPig.Outline;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The jobs of the FO engine, through FODocument as the FO report type calls it, read back
    /// with PdfPig.
    /// </summary>
    public class FODocumentJobsTests
    {
        // A 4 by 4 red PNG.
        private const string PNG = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg==";

        /// <summary>
        /// The page is 21cm by 29.7cm with 1cm margins, which leaves a body of 19cm by 27.7cm.
        /// beforeMasters goes straight after the fo:root start tag, ahead of the master set; the
        /// security tests put ibex:security there. beforeSequence goes between the master set and
        /// the page sequence; the bookmark test puts its tree there.
        /// </summary>
        private static string Document(string body, string beforeMasters = "", string beforeSequence = "")
        {
            // The ibex namespace is declared here so that markup passed in through beforeMasters
            // can use the ibex: prefix without declaring it.
            return "<?xml version='1.0' encoding='UTF-8'?>" +
                "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format' xmlns:ibex='http://www.torbera.com/2003/ibex/Format'>" + beforeMasters +
                "<fo:layout-master-set><fo:simple-page-master master-name='p' page-width='21cm' page-height='29.7cm' margin='1cm'>" +
                "<fo:region-body/></fo:simple-page-master></fo:layout-master-set>" + beforeSequence +
                "<fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'>" + body +
                "</fo:flow></fo:page-sequence></fo:root>";
        }

        /// <summary>
        /// The FO and the PDF both stay in memory, and ToArray returns the whole output buffer,
        /// whatever the stream's position is.
        /// </summary>
        private static byte[] Render(string fo)
        {
            using MemoryStream input = new MemoryStream(Encoding.UTF8.GetBytes(fo));
            using MemoryStream output = new MemoryStream();
            new FODocument().generate(input, output, false);
            return output.ToArray();
        }

        [Fact]
        public void FoWithTableListAndPngBecomesPdfMarkedAsTheTrial()
        {
            // One two-column table row, one list item placed with label-end() and body-start(),
            // and the PNG given inline as a data URL, so the test needs no file on disk.
            string body =
                "<fo:table><fo:table-column column-width='5cm'/><fo:table-column column-width='5cm'/><fo:table-body>" +
                "<fo:table-row><fo:table-cell><fo:block>Apples</fo:block></fo:table-cell><fo:table-cell><fo:block>120</fo:block></fo:table-cell></fo:table-row>" +
                "</fo:table-body></fo:table>" +
                "<fo:list-block><fo:list-item><fo:list-item-label end-indent='label-end()'><fo:block>1.</fo:block></fo:list-item-label>" +
                "<fo:list-item-body start-indent='body-start()'><fo:block>Pears</fo:block></fo:list-item-body></fo:list-item></fo:list-block>" +
                "<fo:block><fo:external-graphic src='url(data:image/png;base64," + PNG + ")' content-width='2cm'/></fo:block>";

            using PdfDocument pdf = PdfDocument.Open(Render(Document(body)));

            // All three pieces fit on the first page, so every check reads page 1 only.
            Page page = pdf.GetPage(1);
            Assert.Contains("Apples", page.Text);
            Assert.Contains("120", page.Text);
            Assert.Contains("Pears", page.Text);
            // Exactly one image on the page: the PNG. The table and the list add none.
            Assert.Single(page.GetImages());
            // No licence key exists: the render runs as the trial, watermarked and so marked.
            Assert.EndsWith("/Evaluation", pdf.Information.Producer);
            Assert.Contains("evaluationcopy", page.Text);
        }

        [Fact]
        public void FoLongerThanAPageBecomesTwoPages()
        {
            // Sixty one-line blocks. At 14.4pt a line, the 27.7cm body (about 785pt) holds about
            // 54 of them, so the last few go onto a second page.
            string body = string.Concat(Enumerable.Range(1, 60).Select(i => "<fo:block>Row" + i + "</fo:block>"));

            using PdfDocument pdf = PdfDocument.Open(Render(Document(body)));

            Assert.Equal(2, pdf.NumberOfPages);
            // The expected text has no space between the two blocks, which matches how the page
            // text comes back here.
            Assert.Contains("Row1Row2", pdf.GetPage(1).Text);
            Assert.DoesNotContain("Row60", pdf.GetPage(1).Text);
            Assert.Contains("Row60", pdf.GetPage(2).Text);
        }

        [Fact]
        public void XmlAndXsltBecomePdf()
        {
            // The stylesheet wraps one fo:block per fruit element in a minimal page master that
            // sets no size.
            string xml = "<crop><fruit>Apples</fruit><fruit>Pears</fruit></crop>";
            string xsl = "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' xmlns:fo='http://www.w3.org/1999/XSL/Format'>" +
                "<xsl:template match='/'><fo:root><fo:layout-master-set><fo:simple-page-master master-name='p'><fo:region-body/></fo:simple-page-master></fo:layout-master-set>" +
                "<fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'>" +
                "<xsl:for-each select='crop/fruit'><fo:block>Fruit <xsl:value-of select='.'/></fo:block></xsl:for-each>" +
                "</fo:flow></fo:page-sequence></fo:root></xsl:template></xsl:stylesheet>";
            using MemoryStream output = new MemoryStream();

            // This overload takes an XML stream and an XSLT stream, transforms the XML, then lays
            // out the FO that the transform produces.
            new FODocument().generate(new MemoryStream(Encoding.UTF8.GetBytes(xml)), new MemoryStream(Encoding.UTF8.GetBytes(xsl)), output, false);

            using PdfDocument pdf = PdfDocument.Open(output.ToArray());
            // The expected string has no spaces, which matches how the page text comes back here.
            Assert.Contains("FruitApplesFruitPears", pdf.GetPage(1).Text);
        }

        [Fact]
        public void DoesTextFitMeasuresLinesAgainstTheBox()
        {
            // DoesTextFit measures text against the box that FitTestParams describes, returns
            // whether the text fits, and records in FitTestDiagnostics the line count, how many
            // lines fit in the height, and each line's height.
            FitTestParams wide = new FitTestParams { fontFamily = "helvetica", width = "10cm", height = "3cm" };
            FitTestDiagnostics wideDiagnostics = new FitTestDiagnostics();
            FitTestParams narrow = new FitTestParams { fontFamily = "helvetica", width = "2cm", height = "1cm" };
            FitTestDiagnostics narrowDiagnostics = new FitTestDiagnostics();
            string text = "Apples and pears from the northern orchard block";

            // In a 10cm width, the short phrase stays on one line.
            Assert.True(new FODocument().DoesTextFit(wide, "Apples and pears", wideDiagnostics));
            Assert.Equal(1, wideDiagnostics.lineCount);
            // A 2cm width wraps the long sentence onto several lines, and 1cm of height holds
            // fewer of them than there are, so the result is false.
            Assert.False(new FODocument().DoesTextFit(narrow, text, narrowDiagnostics));
            Assert.True(narrowDiagnostics.lineCount > 1);
            Assert.True(narrowDiagnostics.numberOfLinesWhichFitVertically < narrowDiagnostics.lineCount);
        }

        [Fact]
        public void DoesTextFitCountsAnEmptyLineAgainstTheHeight()
        {
            // room for two 14.4pt lines, unwrapped: the empty middle line still takes a line
            FitTestParams box = new FitTestParams { fontFamily = "helvetica", width = "10cm", height = "1.1cm", wordWrap = false };
            FitTestDiagnostics diagnostics = new FitTestDiagnostics();

            // 1.1cm is about 31.2pt. Two lines take 28.8pt and fit; the third would reach 43.2pt
            // and does not.
            Assert.False(new FODocument().DoesTextFit(box, "Apples\n\nPears", diagnostics));
            Assert.Equal(3, diagnostics.lineCount);
            Assert.Equal(2, diagnostics.numberOfLinesWhichFitVertically);
            // The empty middle line gets the same height as a line with text, so a blank line
            // counts as a full line.
            Assert.Equal(diagnostics.lineHeight[0], diagnostics.lineHeight[1]);
        }

        [Fact]
        public void DoesTextFitWrapsAtEachNewline()
        {
            // room for two 14.4pt lines: each newline starts a line, an empty one too
            FitTestParams box = new FitTestParams { fontFamily = "helvetica", width = "10cm", height = "1.1cm" };
            FitTestDiagnostics diagnostics = new FitTestDiagnostics();

            // Three newlines give four lines, the third of them empty, and the 31.2pt height holds
            // only the first two.
            Assert.False(new FODocument().DoesTextFit(box, "Apples\nPears\n\nPlums", diagnostics));
            Assert.Equal(4, diagnostics.lineCount);
            Assert.Equal(2, diagnostics.numberOfLinesWhichFitVertically);
        }

        [Fact]
        public void SymbolCodePageGivesEachSignItsOwnByte()
        {
            // CodePage42 maps a Unicode code point to a one-byte glyph index. The expected bytes
            // here are the values the test requires.
            Assert.Equal(0x70, ibex4.fonts.CodePage42.getGlyphIndex(0x03C0));
            // the plain signs take the serif forms, the private-use ones the sans-serif forms
            Assert.Equal(new[] { 0xD2, 0xD3, 0xD4 }, new[] { 0x00AE, 0x00A9, 0x2122 }.Select(ibex4.fonts.CodePage42.getGlyphIndex));
            // The private-use code points get bytes of their own, separate from the plain code
            // points above, so both sets can appear in one font.
            Assert.Equal(new[] { 0xE2, 0xE3, 0xE4 }, new[] { 0xF8E8, 0xF8E9, 0xF8EA }.Select(ibex4.fonts.CodePage42.getGlyphIndex));
        }

        [Fact]
        public void EastAsianCodePagesGiveGlyphZeroForACodePointWithNoEntry()
        {
            // Each of the four code pages returns glyph 0 for the code point passed to it, which
            // is the fallback when a code point has no entry.
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] {
                ibex4.fonts.CodePage932.getGlyphIndex(0x4E00), ibex4.fonts.CodePage936.getGlyphIndex(0x4E00),
                ibex4.fonts.CodePage949.getGlyphIndex(0xAC00), ibex4.fonts.CodePage950.getGlyphIndex(0x4E00) });
        }

        [Fact]
        public void MachineTrueTypeFontIsLoadedAndEmbedded()
        {
            // The test depends on this font family being installed on the machine that runs it.
            byte[] bytes = Render(Document("<fo:block font-family='DejaVu Sans'>Plums</fo:block>"));

            using PdfDocument pdf = PdfDocument.Open(bytes);
            Letter first = pdf.GetPage(1).Letters.First(l => l.Value == "P");
            Assert.Contains("DejaVu", first.FontName);
            // /FontFile2 is the PDF key for an embedded TrueType font program, so finding it shows
            // the font was embedded and not only named.
            Assert.Contains("/FontFile2", Encoding.Latin1.GetString(bytes));
            // the subset font's table directory header: searchRange is 16 times the largest power
            // of two not above the table count, entrySelector its log2, rangeShift the rest
            byte[] font = FontFile2(bytes);
            int tables = font[4] << 8 | font[5];
            // Example: with 9 tables, power is 8, so searchRange must be 128, entrySelector 3 and
            // rangeShift 16. The header values are big-endian 16-bit numbers from byte 4 onward.
            int power = 1 << (int)Math.Log2(tables);
            Assert.Equal(16 * power, font[6] << 8 | font[7]);
            Assert.Equal((int)Math.Log2(tables), font[8] << 8 | font[9]);
            Assert.Equal(16 * (tables - power), font[10] << 8 | font[11]);
        }

        /// <summary>The font program of the first FontFile2 the PDF refers to, inflated where flate-compressed.</summary>
        private static byte[] FontFile2(byte[] pdf)
        {
            string text = Encoding.Latin1.GetString(pdf);
            // Takes the object number of the first indirect reference written after a /FontFile2
            // key.
            string number = Regex.Match(text, @"/FontFile2 (\d+) 0 R").Groups[1].Value;
            // The lookbehind stops an object number such as 12 from matching inside 112. The lazy
            // match, with Singleline, ends at the first end-of-line after "stream", which is where
            // the stream data begins.
            Match stream = Regex.Match(text, @"(?<![0-9])" + number + @" 0 obj.*?stream\r?\n", RegexOptions.Singleline);
            // Reads the byte length of the stream data from the object's dictionary.
            int length = int.Parse(Regex.Match(stream.Value, @"/Length (\d+)").Groups[1].Value);
            // This MemoryStream is a view over a slice of the PDF array, covering exactly the
            // stream data; the bytes are not copied.
            Stream data = new MemoryStream(pdf, stream.Index + stream.Length, length);
            if (stream.Value.Contains("/FlateDecode"))
            {
                // PDF flate streams carry the zlib header, so ZLibStream is used here, not
                // DeflateStream.
                data = new ZLibStream(data, CompressionMode.Decompress);
            }
            using MemoryStream font = new MemoryStream();
            data.CopyTo(font);
            return font.ToArray();
        }

        [Fact]
        public void MachineFontWithoutBoldItalicIsFakeBoldEveryTime()
        {
            // the family has one regular face only; two documents share one font finder
            FontFinder finder = new FontFinder();
            foreach (int run in new[] { 1, 2 })
            {
                FODocument document = new FODocument(finder);
                string fo = Document("<fo:block font-family='DejaVu Math TeX Gyre' font-weight='bold' font-style='italic'>Plums</fo:block>");
                using MemoryStream input = new MemoryStream(Encoding.UTF8.GetBytes(fo));
                using MemoryStream output = new MemoryStream();
                document.generate(input, output, false);

                using PdfDocument pdf = PdfDocument.Open(output.ToArray());
                Letter first = pdf.GetPage(1).Letters.First(l => l.Value == "P");
                Assert.Contains("DejaVu", first.FontName);
                // FillThenStroke means the glyphs are filled and then outlined, which thickens
                // them in place of the bold face the family lacks. The italic request is not
                // checked.
                Assert.Equal(UglyToad.PdfPig.Core.TextRenderingMode.FillThenStroke, first.RenderingMode);
            }
        }

        [Fact]
        public void RgbIccColourIsDrawnInItsRgbFallback()
        {
            using PdfDocument pdf = PdfDocument.Open(Render(Document("<fo:block color='rgb-icc(0,0,255,rgb)'>Blue</fo:block>")));

            Letter letter = pdf.GetPage(1).Letters.First(l => l.Value == "B");
            // The first three arguments of rgb-icc are the RGB fallback, 0,0,255. In PDF's 0 to 1
            // range that becomes (0, 0, 1), pure blue.
            Assert.Equal((0.0, 0.0, 1.0), letter.Color.ToRGBValues());
        }

        [Fact]
        public void InstreamSvgWithAnAmpersandInAnAttributeIsDrawn()
        {
            using PdfDocument pdf = PdfDocument.Open(Render(SvgDocument("<rect id='apples&amp;pears' x='0' y='0' width='40' height='20' fill='blue'/>")));

            // The blue rectangle shows up among the drawn paths only if the SVG was parsed even
            // with the escaped ampersand in its id.
            Assert.Contains(pdf.GetPage(1).ExperimentalAccess.Paths,
                p => p.IsFilled && p.FillColor != null && p.FillColor.ToRGBValues() == (0.0, 0.0, 1.0));
        }

        [Fact]
        public void BookmarksAfterOneWithoutDestinationKeepTheirPlaces()
        {
            // The first bookmark has no internal-destination. Pears is nested under Apples, and
            // Plums is a second top-level entry.
            string tree = "<fo:bookmark-tree>" +
                "<fo:bookmark><fo:bookmark-title>Front cover</fo:bookmark-title></fo:bookmark>" +
                "<fo:bookmark internal-destination='apples'><fo:bookmark-title>Apple blocks</fo:bookmark-title>" +
                "<fo:bookmark internal-destination='pears'><fo:bookmark-title>Pear blocks</fo:bookmark-title></fo:bookmark></fo:bookmark>" +
                "<fo:bookmark internal-destination='plums'><fo:bookmark-title>Plum blocks</fo:bookmark-title></fo:bookmark>" +
                "</fo:bookmark-tree>";
            // Each block after the first starts a new page, so the destinations fall on pages 1, 2
            // and 3.
            string body = "<fo:block id='apples'>Apples</fo:block><fo:block id='pears' break-before='page'>Pears</fo:block>" +
                "<fo:block id='plums' break-before='page'>Plums</fo:block>";

            using PdfDocument pdf = PdfDocument.Open(Render(Document(body, "", tree)));

            Assert.True(pdf.TryGetBookmarks(out Bookmarks bookmarks));
            // the one without a destination is left out; the next two stay at the top level
            Assert.Equal(new[] { 1, 3 }, bookmarks.Roots.Select(b => ((DocumentBookmarkNode)b).PageNumber));
            // The nested bookmark stays under Apples and points to page 2.
            Assert.Equal(new[] { 2 }, bookmarks.Roots[0].Children.Select(b => ((DocumentBookmarkNode)b).PageNumber));
            // Plums has no children, so the nested bookmark did not move under the wrong parent.
            Assert.Empty(bookmarks.Roots[1].Children);
        }

        [Fact]
        public void SecuredPdfWithoutOwnerPasswordOpensOnlyWithTheUserPassword()
        {
            // The same document is checked with both key lengths, each time with a user password
            // and no owner password.
            foreach (string bits in new[] { "40", "128" })
            {
                byte[] bytes = Render(Document("<fo:block>Payroll</fo:block>",
                    "<ibex:security bits='" + bits + "' deny-print='true' user-password='plum'/>"));

                // Opening without a password throws once PdfPig first reads a page.
                Assert.Throws<PdfDocumentEncryptedException>(() => PdfDocument.Open(bytes).GetPage(1));
                using PdfDocument pdf = PdfDocument.Open(bytes, new ParsingOptions { Password = "plum" });
                Assert.Contains("Payroll", pdf.GetPage(1).Text);
            }
        }

        [Fact]
        public void UserPasswordAloneSecuresThePdf()
        {
            // Each case gives a user password only: once with no key length, once with 128 bits.
            foreach (string security in new[] { "user-password='plum'", "bits='128' user-password='plum'" })
            {
                byte[] bytes = Render(Document("<fo:block>Payroll</fo:block>", "<ibex:security " + security + "/>"));

                Assert.Throws<PdfDocumentEncryptedException>(() => PdfDocument.Open(bytes).GetPage(1));
                using PdfDocument pdf = PdfDocument.Open(bytes, new ParsingOptions { Password = "plum" });
                Assert.Contains("Payroll", pdf.GetPage(1).Text);
            }
        }

        [Fact]
        public void FolioPrefixInAPageSequenceInsideAWrapperIsAccepted()
        {
            // The page sequence sits inside fo:page-sequence-wrapper and has folio-prefix and
            // folio-suffix ahead of its flow. The test checks that such input still renders as one
            // page.
            string fo = "<?xml version='1.0' encoding='UTF-8'?>" +
                "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'>" +
                "<fo:layout-master-set><fo:simple-page-master master-name='p'><fo:region-body/></fo:simple-page-master></fo:layout-master-set>" +
                "<fo:page-sequence-wrapper><fo:page-sequence master-reference='p'>" +
                "<fo:folio-prefix>A-</fo:folio-prefix><fo:folio-suffix>-1</fo:folio-suffix>" +
                "<fo:flow flow-name='xsl-region-body'><fo:block>Orchard</fo:block></fo:flow></fo:page-sequence></fo:page-sequence-wrapper></fo:root>";

            using PdfDocument pdf = PdfDocument.Open(Render(fo));

            Assert.Equal(1, pdf.NumberOfPages);
            Assert.Contains("Orchard", pdf.GetPage(1).Text);
        }

        /// <summary>An FO document holding one SVG of 200 by 100 points in an instream-foreign-object.</summary>
        private static string SvgDocument(string content)
        {
            // The SVG size is given in points. Inside the SVG, plain numbers are px, which the
            // tests below convert at 0.75pt per px.
            return Document("<fo:block><fo:instream-foreign-object>" +
                "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='200pt' height='100pt'>" +
                content + "</svg></fo:instream-foreign-object></fo:block>");
        }

        [Fact]
        public void SvgTextFromATrefIsDrawnWithTheTrefsTextProperties()
        {
            // The text inside defs is not drawn itself. Its characters appear only through the
            // tref, which is why Plums appears once.
            string svg = "<defs><text id='plums'>Plums</text></defs>" +
                "<text x='0' y='20' font-size='20' fill='red'><tref xlink:href='#plums'/></text>";

            using PdfDocument pdf = PdfDocument.Open(Render(SvgDocument(svg)));

            Page page = pdf.GetPage(1);
            Assert.StartsWith("Plums", page.Text);
            // the referenced text takes the tref's text properties: 20px is 15pt
            Letter p = page.Letters.First(l => l.Value == "P");
            Assert.Equal((1.0, 0.0, 0.0), p.Color.ToRGBValues());
            Assert.Equal(15.0, p.PointSize, 1);
        }

        [Fact]
        public void SvgNestedViewportTransformAndUseDrawWhereAndHowTheySay()
        {
            // Kiwis at x 0 is the reference. The nested svg at x 100 has a viewBox equal to its
            // size, so its scale is 1. Limes is moved by a translate of 100. The symbol is drawn
            // only through use, inside a red group.
            string svg = "<defs><symbol id='dates'><text x='0' y='140'>Dates</text></symbol></defs>" +
                "<text x='0' y='60'>Kiwis</text>" +
                "<svg x='100' y='0' width='40' height='40' viewBox='0 0 40 40'><text x='0' y='20'>Figs</text></svg>" +
                "<text transform='translate (100,0)' x='0' y='100'>Limes</text>" +
                "<g fill='red'><use xlink:href='#dates'/></g>";

            using PdfDocument pdf = PdfDocument.Open(Render(SvgDocument(svg)));

            Page page = pdf.GetPage(1);
            // The other letters are measured relative to K, so the page margin cancels out.
            double kiwis = page.Letters.First(l => l.Value == "K").StartBaseLine.X;
            // 100px to the right of the text at x 0 is 75pt
            Assert.Equal(kiwis + 75, page.Letters.First(l => l.Value == "F").StartBaseLine.X, 1);
            Assert.Equal(kiwis + 75, page.Letters.First(l => l.Value == "L").StartBaseLine.X, 1);
            // the used symbol takes the fill of the use element's ancestors
            Assert.Equal((1.0, 0.0, 0.0), page.Letters.First(l => l.Value == "D").Color.ToRGBValues());
        }

        [Fact]
        public void SvgStartMarkersPointAlongTheirLineAtTheMarkerSize()
        {
            // Both the path and the line run from x 10 to x 60 at a fixed y, so orient='auto'
            // gives an angle of zero at each start.
            string svg = "<defs><marker id='m' markerWidth='6' markerHeight='6' viewBox='0 0 10 10' orient='auto'>" +
                "<text x='0' y='5' font-size='10'>M</text></marker></defs>" +
                "<path d='M10 10 L60 10' stroke='black' marker-start='url(#m)'/>" +
                "<line x1='10' y1='60' x2='60' y2='60' stroke='black' marker-start='url(#m)'/>";

            using PdfDocument pdf = PdfDocument.Open(Render(SvgDocument(svg)));

            Letter[] markers = pdf.GetPage(1).Letters.Where(l => l.Value == "M").ToArray();
            // One marker per element, because only marker-start is set.
            Assert.Equal(2, markers.Length);
            foreach (Letter marker in markers)
            {
                // both lines run to the right, so the markers stand upright; a 10 wide view box in
                // a 6 wide marker draws the 10px letter at 6px, which is 4.5pt
                Assert.Equal(TextOrientation.Horizontal, marker.TextOrientation);
                Assert.Equal(4.5, marker.PointSize, 1);
            }
        }

        [Fact]
        public void SvgRadialGradientInBoundingBoxUnitsHasItsOwnCentreAndRadius()
        {
            // No gradientUnits is given, so the values are fractions of the rectangle's bounding
            // box.
            string svg = "<defs><radialGradient id='g' cx='0.2' cy='0.8' r='0.3' fx='0.5' fy='0.5'>" +
                "<stop offset='0' stop-color='red'/><stop offset='1' stop-color='blue'/></radialGradient></defs>" +
                "<rect x='0' y='0' width='100' height='50' fill='url(#g)'/>";

            string text = Encoding.Latin1.GetString(Render(SvgDocument(svg)));

            // focus x, y, radius, then centre x, y, radius, in the box 100 wide and 50 high
            string coords = Regex.Match(text, @"/ShadingType 3\s*/Coords \[([^\]]*)\]").Groups[1].Value;
            // The numbers are parsed with the invariant culture because PDF writes a dot as the
            // decimal mark.
            double[] values = coords.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // Focus 0.5 by 100 and 0.5 by 50 gives 50, 25, with radius 0. The centre, 0.2 by 100
            // and 0.8 by 50, gives 20, 40. The radius, 0.3 by 100, gives 30.
            Assert.Equal(new[] { 50.0, 25.0, 0.0, 20.0, 40.0, 30.0 }, values.Select(v => Math.Round(v, 2)));
        }

        [Fact]
        public void BackgroundShorthandWithRgbColourFillsTheBlock()
        {
            using PdfDocument pdf = PdfDocument.Open(Render(Document("<fo:block background='rgb(255,0,0)'>Apples</fo:block>")));

            // The rgb() value in the background shorthand has to turn into a red filled path
            // behind the text.
            Assert.Contains(pdf.GetPage(1).ExperimentalAccess.Paths,
                path => path.IsFilled && path.FillColor.ToRGBValues() == (1.0, 0.0, 0.0));
        }

        [Fact]
        public void BackgroundShorthandWithAColourOrRepeatWordInTheImageNameDrawsTheImage()
        {
            // The file name contains words that the shorthand parser could take as a colour or a
            // repeat value. The test checks that they stay part of the url. The fresh temporary
            // folder gives the path a directory of its own.
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "red-apples-repeat.png");
            File.WriteAllBytes(file, Convert.FromBase64String(PNG));

            using PdfDocument pdf = PdfDocument.Open(Render(Document("<fo:block background=\"url('" + file + "') no-repeat\">Apples</fo:block>")));

            // Exactly one image on the page: the background PNG.
            Assert.Single(pdf.GetPage(1).GetImages());
        }
    }
}
