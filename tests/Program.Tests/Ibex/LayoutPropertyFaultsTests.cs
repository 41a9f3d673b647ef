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
    /// Layout properties of the FO engine on a 10cm by 6cm page with 1cm margins, read back with
    /// PdfPig: the baselines of the words and the edges of the images, in points.
    /// </summary>
    public class LayoutPropertyFaultsTests
    {
        private const double Cm = 72 / 2.54;

        // A 4 by 4 red PNG, drawn 1cm high.
        private const string Image = "<fo:external-graphic src='url(data:image/png;base64," +
            "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg==)' content-height='1cm'";

        private class Layout
        {
            public Dictionary<string, double> Baselines = new Dictionary<string, double>();
            public List<(double Top, double Bottom)> Images = new List<(double Top, double Bottom)>();
        }

        private static Layout Render(string body)
        {
            string fo = "<?xml version='1.0' encoding='UTF-8'?>" +
                "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'>" +
                "<fo:layout-master-set><fo:simple-page-master master-name='p' page-width='10cm' page-height='6cm' margin='1cm'>" +
                "<fo:region-body/></fo:simple-page-master></fo:layout-master-set>" +
                "<fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'>" + body +
                "</fo:flow></fo:page-sequence></fo:root>";
            using MemoryStream input = new MemoryStream(Encoding.UTF8.GetBytes(fo));
            using MemoryStream output = new MemoryStream();
            new FODocument().generate(input, output, false);
            using PdfDocument pdf = PdfDocument.Open(output.ToArray());
            Page page = pdf.GetPage(1);
            Layout layout = new Layout();
            foreach (Word word in page.GetWords().Where(w => w.Text.Length > 1 && char.IsUpper(w.Text[0])))
            {
                layout.Baselines[word.Text] = word.Letters[0].StartBaseLine.Y;
            }
            layout.Images.AddRange(page.GetImages().Select(i => (i.BoundingBox.Top, i.BoundingBox.Bottom)));
            return layout;
        }

        [Fact]
        public void VerticalAlignLengthDoesNotRaiseAsSuperscript()
        {
            // a zero length adjusts nothing, so the image sits on the baseline as a plain one does
            Layout zero = Render("<fo:block>Apples " + Image + " vertical-align='0pt'/> Pears</fo:block>");
            Layout plain = Render("<fo:block>Apples " + Image + "/> Pears</fo:block>");

            Assert.Equal(plain.Baselines["Apples"], zero.Baselines["Apples"], 1);
            Assert.Equal(zero.Baselines["Apples"], zero.Images.Single().Bottom, 1);
        }

        [Fact]
        public void FontHeightLineSetsAnImageOnTheBaselineAtItsRecalculatedHeight()
        {
            // the 2cm optimum gives way to the 1cm image when the line recalculates it
            Layout resized = Render("<fo:block line-stacking-strategy='font-height'>Apples " + Image +
                " block-progression-dimension.optimum='2cm'/> Pears</fo:block>");
            Layout plain = Render("<fo:block line-stacking-strategy='font-height'>Apples " + Image + "/> Pears</fo:block>");

            Assert.Equal(1 * Cm, resized.Images.Single().Top - resized.Images.Single().Bottom, 1);
            Assert.Equal(plain.Images.Single().Bottom, resized.Images.Single().Bottom, 1);
        }

        [Fact]
        public void FontHeightLineKeepsItsTextOnTheBaseline()
        {
            Layout fontHeight = Render("<fo:block line-stacking-strategy='font-height' linefeed-treatment='preserve'>Apples\nPears " +
                Image + "/></fo:block><fo:block>Plums</fo:block>");
            Layout maxHeight = Render("<fo:block linefeed-treatment='preserve'>Apples\nPears</fo:block><fo:block>Plums</fo:block>");

            // a line of one font sits where the other strategies put it, and the image on its baseline
            Assert.Equal(maxHeight.Baselines["Apples"], fontHeight.Baselines["Apples"], 1);
            Assert.Equal(maxHeight.Baselines["Pears"], fontHeight.Baselines["Pears"], 1);
            Assert.Equal(maxHeight.Baselines["Plums"], fontHeight.Baselines["Plums"], 1);
            Assert.Equal(fontHeight.Baselines["Pears"], fontHeight.Images.Single().Bottom, 1);
        }

        [Fact]
        public void PageBreakInsideAvoidDoesNotKeepTheBlockWithTheNext()
        {
            // one line is left after six: the three-line block goes over, the block before it stays
            Layout page = Render(string.Concat(Enumerable.Range(1, 5).Select(i => "<fo:block>Line" + i + "</fo:block>")) +
                "<fo:block page-break-inside='avoid'>Apples</fo:block><fo:block linefeed-treatment='preserve'>Pears\nPlums\nFigs</fo:block>");

            Assert.Contains("Apples", page.Baselines.Keys);
            Assert.DoesNotContain("Pears", page.Baselines.Keys);
        }
    }
}
