/*
 * Lays out small FO documents on a 10cm by 6cm page and turns each PDF page into a map from a word
 * to the left edge and baseline of its first letter. Tests then check page breaks, keeps, widows
 * and orphans, column widths, indents, whitespace, visibility, floats, expressions, shorthands,
 * columns and footnotes by position. Only words of two or more characters that begin with a
 * capital letter are kept, and a repeated word keeps the position where it first occurs. PDF y
 * values rise up the page, so the line above has the larger Y.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ibex4;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The layout rules the FO jobs rest on, on a 10cm by 6cm page with 1cm margins: a body of 8cm
    /// by 4cm, which holds seven 14.4pt lines of 12pt text.
    /// </summary>
    public class FOLayoutRulesTests
    {
        /// <summary>
        /// Points per centimetre: 72 points per inch divided by 2.54 centimetres per inch, about
        /// 28.35.
        /// </summary>
        private const double Cm = 72 / 2.54;

        /// <summary>The words of each page, with the left edge and baseline of each in points.</summary>
        private static List<Dictionary<string, (double X, double Y)>> Layout(string body, string regionBody = "<fo:region-body/>")
        {
            // regionBody replaces the region-body element, so a test can add its own margins or
            // columns.
            string fo = "<?xml version='1.0' encoding='UTF-8'?>" +
                "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'>" +
                "<fo:layout-master-set><fo:simple-page-master master-name='p' page-width='10cm' page-height='6cm' margin='1cm'>" +
                regionBody + "</fo:simple-page-master></fo:layout-master-set>" +
                "<fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'>" + body +
                "</fo:flow></fo:page-sequence></fo:root>";
            using MemoryStream input = new MemoryStream(Encoding.UTF8.GetBytes(fo));
            using MemoryStream output = new MemoryStream();
            new FODocument().generate(input, output, false);
            using PdfDocument pdf = PdfDocument.Open(output.ToArray());
            // The filter drops one-character words such as a footnote mark, and words that do not
            // start with a capital letter.
            return pdf.GetPages().Select(page => page.GetWords()
                    .Where(w => w.Text.Length > 1 && char.IsUpper(w.Text[0]))
                    .GroupBy(w => w.Text)
                    .ToDictionary(g => g.Key, g => (g.First().Letters[0].StartBaseLine.X, g.First().Letters[0].StartBaseLine.Y)))
                .ToList();
        }

        /// <summary>
        /// Gives count one-line blocks whose text is the prefix followed by 1 to count.
        /// </summary>
        private static string Blocks(int count, string prefix = "Line")
        {
            return string.Concat(Enumerable.Range(1, count).Select(i => "<fo:block>" + prefix + i + "</fo:block>"));
        }

        [Fact]
        public void PageBreaksComeWhenTheBodyIsFullOrAsked()
        {
            // The 4cm body is about 113pt and holds seven 14.4pt lines, so Line8 and Line9 go to
            // the second page.
            List<Dictionary<string, (double X, double Y)>> overflow = Layout(Blocks(9));
            Assert.Equal(2, overflow.Count);
            Assert.Equal(Enumerable.Range(1, 7).Select(i => "Line" + i), overflow[0].Keys.OrderBy(k => k));
            Assert.Equal(new[] { "Line8", "Line9" }, overflow[1].Keys.OrderBy(k => k));
            // each block takes its line's height, from the top of the body
            Assert.Equal(14.4, overflow[0]["Line1"].Y - overflow[0]["Line2"].Y, 1);
            // Line8 starts at the same height as Line1, so each new page starts again at the top
            // of the body.
            Assert.Equal(overflow[0]["Line1"].Y, overflow[1]["Line8"].Y, 1);

            // Pears starts page 2. Plums, with break-after, ends page 2. Figs goes on page 3.
            List<Dictionary<string, (double X, double Y)>> asked = Layout(
                "<fo:block>Apples</fo:block><fo:block break-before='page'>Pears</fo:block><fo:block break-after='page'>Plums</fo:block><fo:block>Figs</fo:block>");
            Assert.Equal(new[] { "Apples" }, asked[0].Keys);
            Assert.Equal(new[] { "Pears", "Plums" }, asked[1].Keys.OrderBy(k => k));
            Assert.Equal(new[] { "Figs" }, asked[2].Keys);
        }

        [Fact]
        public void KeepsMoveWhatMustStayTogetherToTheNextPage()
        {
            // Six blocks plus Heading make seven lines, which would fit, but Text would be the
            // eighth. keep-with-next takes Heading over with Text.
            List<Dictionary<string, (double X, double Y)>> withNext = Layout(
                Blocks(6) + "<fo:block keep-with-next='always'>Heading</fo:block><fo:block>Text</fo:block>");
            Assert.DoesNotContain("Heading", withNext[0].Keys);
            Assert.Equal(new[] { "Heading", "Text" }, withNext[1].Keys.OrderBy(k => k));

            // Five blocks leave room for two lines, so the three-line paragraph moves whole to
            // page 2.
            List<Dictionary<string, (double X, double Y)>> together = Layout(
                Blocks(5) + "<fo:block keep-together.within-page='always' linefeed-treatment='preserve'>Para1\nPara2\nPara3</fo:block>");
            Assert.Equal(new[] { "Para1", "Para2", "Para3" }, together[1].Keys.OrderBy(k => k));
        }

        [Fact]
        public void WidowsAndOrphansSetTheLinesLeftAtAPageBreak()
        {
            // two lines of room: widows='3' leaves one line behind and takes three over
            List<Dictionary<string, (double X, double Y)>> widows = Layout(
                Blocks(5) + "<fo:block widows='3' orphans='1' linefeed-treatment='preserve'>Para1\nPara2\nPara3\nPara4</fo:block>");
            // orphans='1' lets one line stay behind, which is what widows='3' requires here.
            Assert.Contains("Para1", widows[0].Keys);
            Assert.Equal(new[] { "Para2", "Para3", "Para4" }, widows[1].Keys.OrderBy(k => k));

            // one line of room: orphans='2' takes the whole paragraph over
            List<Dictionary<string, (double X, double Y)>> orphans = Layout(
                Blocks(6) + "<fo:block orphans='2' widows='1' linefeed-treatment='preserve'>Para1\nPara2\nPara3</fo:block>");
            Assert.Equal(new[] { "Para1", "Para2", "Para3" }, orphans[1].Keys.OrderBy(k => k));
        }

        [Fact]
        public void TableColumnsTakeFixedProportionalAndPercentageWidths()
        {
            // The first table uses table-layout='fixed' with one fixed column and two proportional
            // ones. The second gives percentages only.
            Dictionary<string, (double X, double Y)> page = Layout(
                "<fo:table table-layout='fixed' width='8cm'><fo:table-column column-width='2cm'/>" +
                "<fo:table-column column-width='proportional-column-width(1)'/><fo:table-column column-width='proportional-column-width(2)'/>" +
                "<fo:table-body><fo:table-row><fo:table-cell><fo:block>Aa</fo:block></fo:table-cell><fo:table-cell><fo:block>Bb</fo:block></fo:table-cell>" +
                "<fo:table-cell><fo:block>Cc</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table>" +
                "<fo:table width='8cm'><fo:table-column column-width='25%'/><fo:table-column column-width='75%'/><fo:table-body><fo:table-row>" +
                "<fo:table-cell><fo:block>Dd</fo:block></fo:table-cell><fo:table-cell><fo:block>Ee</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table>")[0];

            // 2cm fixed, then the 6cm left shared 1:2
            Assert.Equal(1 * Cm, page["Aa"].X, 1);
            Assert.Equal(3 * Cm, page["Bb"].X, 1);
            Assert.Equal(5 * Cm, page["Cc"].X, 1);
            // 25% of 8cm
            Assert.Equal(3 * Cm, page["Ee"].X, 1);
            // The second table is laid out below the first.
            Assert.True(page["Dd"].Y < page["Aa"].Y);
        }

        [Fact]
        public void MarginsAndIndentsPlaceTheText()
        {
            // The last block is long enough to wrap within the 8cm width, so its later words start
            // a second line.
            Dictionary<string, (double X, double Y)> page = Layout(
                "<fo:block>Aa</fo:block><fo:block margin-left='1cm'>Bb</fo:block>" +
                "<fo:block start-indent='1cm'>Cc<fo:block margin-left='1cm'>Dd</fo:block></fo:block>" +
                "<fo:block text-indent='1cm'>Ee Ff Gg Hh Ii Jj Kk Ll Mm Nn Oo Pp Qq Rr</fo:block>",
                "<fo:region-body margin-top='0.5cm'/>")[0];

            // page margin 1cm, region-body margin-top 0.5cm more
            Assert.Equal(1 * Cm, page["Aa"].X, 1);
            // The body top is 6cm minus 1cm minus 0.5cm, which is 4.5cm from the bottom. The first
            // baseline falls within one line below it.
            Assert.True(page["Aa"].Y < 4.5 * Cm && page["Aa"].Y > 4.5 * Cm - 14.4);
            Assert.Equal(2 * Cm, page["Bb"].X, 1);
            // A start-indent of 1cm is measured from the 1cm page margin, so the text starts at
            // 2cm.
            Assert.Equal(2 * Cm, page["Cc"].X, 1);
            // a margin adds to the start-indent it inherits
            Assert.Equal(3 * Cm, page["Dd"].X, 1);
            // text-indent moves the first line only
            Assert.Equal(2 * Cm, page["Ee"].X, 1);
            // Qq is the first word of the wrapped line, back at the block's start edge with no
            // text-indent.
            Assert.Equal(1 * Cm, page["Qq"].X, 1);
            Assert.True(page["Qq"].Y < page["Pp"].Y);
        }

        [Fact]
        public void TableColumnsTakeCellWidthsAndFixedColumnsKeepTheirPlaces()
        {
            // no table-column elements: the first row's cells give the widths
            Dictionary<string, (double X, double Y)> cells = Layout(
                "<fo:table><fo:table-body><fo:table-row><fo:table-cell inline-progression-dimension='2cm'><fo:block>Aa</fo:block></fo:table-cell>" +
                "<fo:table-cell inline-progression-dimension='5cm'><fo:block>Bb</fo:block></fo:table-cell>" +
                "<fo:table-cell inline-progression-dimension='1cm'><fo:block>Cc</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table>")[0];
            // Cells of 2cm, 5cm and 1cm, starting from the 1cm margin, start at 1cm, 3cm and 8cm.
            Assert.Equal(1 * Cm, cells["Aa"].X, 1);
            Assert.Equal(3 * Cm, cells["Bb"].X, 1);
            Assert.Equal(8 * Cm, cells["Cc"].X, 1);

            // fixed columns wider than the table leave nothing for the proportional one, which
            // takes no width rather than pulling the next column back over the first
            Dictionary<string, (double X, double Y)> over = Layout(
                "<fo:table table-layout='fixed' width='8cm'><fo:table-column column-width='6cm'/>" +
                "<fo:table-column column-width='proportional-column-width(1)'/><fo:table-column column-width='3cm'/>" +
                "<fo:table-body><fo:table-row><fo:table-cell><fo:block>Aa</fo:block></fo:table-cell><fo:table-cell><fo:block/></fo:table-cell>" +
                "<fo:table-cell><fo:block>Cc</fo:block></fo:table-cell></fo:table-row></fo:table-body></fo:table>")[0];
            // 8cm minus 6cm minus 3cm is negative, so the middle column gets 0, and Cc starts at
            // 1cm plus 6cm, which is 7cm.
            Assert.Equal(7 * Cm, over["Cc"].X, 1);
        }

        [Fact]
        public void WhitespaceBeforeALinefeedGoesButBlankLinesStay()
        {
            // The first block is aligned to the end edge and has trailing spaces before its
            // linefeed. The second has two linefeeds in a row.
            Dictionary<string, (double X, double Y)> page = Layout(
                "<fo:block linefeed-treatment='preserve' text-align='end'>Aa    \nBb</fo:block>" +
                "<fo:block linefeed-treatment='preserve' white-space-treatment='ignore-if-before-linefeed'>Cc\n\nDd</fo:block>")[0];

            // the spaces before the linefeed do not push the first line away from the end edge
            Assert.Equal(page["Bb"].X, page["Aa"].X, 1);
            // the empty line between the two linefeeds is kept
            Assert.Equal(2 * 14.4, page["Cc"].Y - page["Dd"].Y, 1);
        }

        [Fact]
        public void CollapsedBlocksVanishAndFloatsWithoutASideStayBlocks()
        {
            Dictionary<string, (double X, double Y)> collapsed = Layout(
                "<fo:block>Aa</fo:block><fo:block visibility='collapse'>Bb</fo:block><fo:block>Cc</fo:block>")[0];
            // A block with visibility='collapse' draws nothing and takes no space, so Cc sits one
            // line below Aa.
            Assert.DoesNotContain("Bb", collapsed.Keys);
            Assert.Equal(14.4, collapsed["Aa"].Y - collapsed["Cc"].Y, 1);

            // A float with no float side stays in the flow: Aa at the body's left edge, then Bb
            // one line below.
            Dictionary<string, (double X, double Y)> plain = Layout(
                "<fo:float id='note'><fo:block>Aa</fo:block></fo:float><fo:block>Bb</fo:block>")[0];
            Assert.Equal(1 * Cm, plain["Bb"].X, 1);
            Assert.Equal(14.4, plain["Aa"].Y - plain["Bb"].Y, 1);
        }

        [Fact]
        public void ExpressionsAndShorthandsGiveTheirValues()
        {
            // 2cm minus 0.5cm times 2, plus 0.5cm, is 1.5cm of indent; with the 1cm margin, Bb
            // starts at 2.5cm. A margin-top of 10% of the 8cm width adds 0.8cm to the 14.4pt line
            // step between Bb and Cc.
            Dictionary<string, (double X, double Y)> page = Layout(
                "<fo:block>Aa</fo:block><fo:block start-indent='2cm - 0.5cm * 2 + 0.5cm'>Bb</fo:block>" +
                "<fo:block margin-top='10%'>Cc</fo:block>")[0];
            // the product first, then the sum and difference from the left: 2 - 1 + 0.5
            Assert.Equal(2.5 * Cm, page["Bb"].X, 1);
            // a margin-top percentage is of the 8cm width, not of a height
            Assert.Equal(14.4 + 0.8 * Cm, page["Bb"].Y - page["Cc"].Y, 1);

            // nowrap keeps the words on one line, where they would otherwise wrap onto a second
            Dictionary<string, (double X, double Y)> nowrap = Layout(
                "<fo:block white-space='nowrap' end-indent='4cm'>Dd Ee Ff Gg Hh Ii Jj Kk Ll Mm</fo:block>")[0];
            // end-indent='4cm' leaves 4cm of width, but every word still shares one baseline after
            // rounding.
            Assert.Single(nowrap.Values.Select(w => Math.Round(w.Y, 1)).Distinct());

            // the font shorthand's line height holds on its own block and leaves the next one alone
            Dictionary<string, (double X, double Y)> font = Layout(
                "<fo:block font='12pt/30pt Helvetica' linefeed-treatment='preserve'>Aa\nBb</fo:block>" +
                "<fo:block linefeed-treatment='preserve'>Cc\nDd</fo:block>")[0];
            // The shorthand's 30pt line height spaces the lines of its own block, while the next
            // block keeps the default 14.4pt.
            Assert.Equal(30, font["Aa"].Y - font["Bb"].Y, 1);
            Assert.Equal(14.4, font["Cc"].Y - font["Dd"].Y, 1);
        }

        [Fact]
        public void TwoColumnBodyWithAFootnoteIsLaidOut()
        {
            // The footnote body may land on the first page or a later one, so the test checks
            // every page.
            List<Dictionary<string, (double X, double Y)>> pages = Layout(
                "<fo:block>Apples <fo:footnote><fo:inline>1</fo:inline><fo:footnote-body><fo:block>Note</fo:block></fo:footnote-body></fo:footnote></fo:block>",
                "<fo:region-body column-count='2'/>");

            Assert.Contains("Apples", pages[0].Keys);
            Assert.Contains(pages, page => page.ContainsKey("Note"));
        }

        [Fact]
        public void PageBreakAvoidKeepsTheBlockWithItsNeighbour()
        {
            // Six blocks plus Heading fit on the first page but Text does not.
            // page-break-after='avoid' keeps Heading with Text, as keep-with-next does.
            List<Dictionary<string, (double X, double Y)>> after = Layout(
                Blocks(6) + "<fo:block page-break-after='avoid'>Heading</fo:block><fo:block>Text</fo:block>");
            Assert.Equal(new[] { "Heading", "Text" }, after[1].Keys.OrderBy(k => k));

            // page-break-before='avoid' on Text ties it back to Heading, which moves both to page
            // 2.
            List<Dictionary<string, (double X, double Y)>> before = Layout(
                Blocks(6) + "<fo:block>Heading</fo:block><fo:block page-break-before='avoid'>Text</fo:block>");
            Assert.Equal(new[] { "Heading", "Text" }, before[1].Keys.OrderBy(k => k));
        }
    }
}
