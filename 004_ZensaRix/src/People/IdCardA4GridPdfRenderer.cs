/*
 * Lays out ID-card print items on A4-sized PDF pages and writes the PDF bytes itself. Render
 * checks the job, repeats its items once per copy and splits them into pages of Columns × Rows
 * cards. BuildPage then places each card in the grid, and DrawCard writes text and barcode
 * operators into that page's content string. SimplePdfDocument collects those strings, and Save
 * wraps them in numbered objects, an xref table and a trailer. RenderToFile only writes Render's
 * bytes to disk.
 */
namespace ZensaRix.People;

using System.Globalization;
using System.Text;
using System.IO;
using Yummy.Hardware;
using Yummy.Types;

/// <summary>
/// Options for the generated A4-sheet mode.
///
/// The renderer intentionally emits vector text and barcodes instead of rasterising
/// UI controls. Unlike the card-style printer path, this mode is useful for generic
/// laser/ink printing where 2-up or 6-up ID tags are laid out on A4 paper.
/// </summary>
public sealed class IdCardA4GridOptions
{
    /// <summary>
    /// The defaults give 2 columns by 6 rows, twelve cards per sheet, on a 210 × 297 mm page.
    /// </summary>
    public int Columns { get; set; } = 2;
    public int Rows { get; set; } = 6;
    public double MarginMm { get; set; } = 10;
    public double GapMm { get; set; } = 2;
    public double PageWidthMm { get; set; } = 210;
    public double PageHeightMm { get; set; } = 297;
    public bool DrawCutLines { get; set; } = true;
}

/// <summary>
/// Renders ID-card jobs onto A4 sheets as a text/PDF artifact.
///
/// This deliberately does not try to be a complete PDF library. It writes a compact
/// single-font PDF document with Helvetica plus filled rectangles for Code128 modules.
/// That keeps FMS dependency-light at the printer boundary while still producing a real
/// PDF file which can be handed to a print spooler or OS print shell.
/// </summary>
public static class IdCardA4GridPdfRenderer
{
    /// <summary>
    /// Converts millimetres to PDF points at 72 per inch, so 210 mm becomes about 595.276 points.
    /// </summary>
    private static double Mm(double value) => value * 72d / 25.4d;
    /// <summary>
    /// Writes at most three decimals with a dot separator whatever the current culture, as PDF
    /// operators need; 595.2756 becomes "595.276".
    /// </summary>
    private static string F(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);

    /// <summary>
    /// Renders to memory first and touches the file system only after rendering succeeds, creating
    /// the parent folder when the path names one.
    /// </summary>
    public static ResultMessage RenderToFile(IdCardPrintJob job, string path, IdCardA4GridOptions? options = null)
    {
        if (string.IsNullOrWhiteSpace(path)) return ResultMessage.Fail("No output PDF path was supplied.");
        var pdf = Render(job, options);
        if (!pdf.SuccessWithValue) return ResultMessage.Fail(pdf.Message);

        var dir = System.IO.Path.GetDirectoryName(path);
        if (!string.IsNullOrWhiteSpace(dir)) System.IO.Directory.CreateDirectory(dir);

            // Overwrites any existing file; I/O exceptions are not caught here and reach the
            // caller.
            File.WriteAllBytes(path, pdf.Result);
        return ResultMessage.EmptySuccess;
    }

    public static ResultMessage<byte[]> Render(IdCardPrintJob job, IdCardA4GridOptions? options = null)
    {
        if (job == null) return ResultMessage<byte[]>.Fail("No ID-card print job was supplied.");
        if (job.Layout != IdCardLayout.A4Grid) return ResultMessage<byte[]>.Fail("The A4 grid PDF renderer only accepts A4Grid jobs.");
        if (job.Items.Count == 0) return ResultMessage<byte[]>.Fail("The ID-card print job has no employees.");

        options ??= new IdCardA4GridOptions();
        if (options.Columns < 1 || options.Rows < 1) return ResultMessage<byte[]>.Fail("A4 grid rows and columns must be at least 1.");

        // Repeats the whole item list Copies times, so two copies of A and B print as A, B, A, B.
        // With twelve cards per page, 30 items then split into pages of 12, 12 and 6.
        var allItems = Enumerable.Range(0, job.Copies).SelectMany(_ => job.Items).ToArray();
        int cardsPerPage = options.Columns * options.Rows;
        var pages = allItems
            .Select((item, index) => new { item, index })
            .GroupBy(a => a.index / cardsPerPage)
            .Select(g => g.Select(a => a.item).ToArray())
            .ToArray();

        var document = new SimplePdfDocument(Mm(options.PageWidthMm), Mm(options.PageHeightMm));
        foreach (var page in pages) document.AddPage(BuildPage(page, options));
        return ResultMessage<byte[]>.Succeed(document.Save());
    }

    private static string BuildPage(IReadOnlyList<IdCardPrintItem> items, IdCardA4GridOptions options)
    {
        var content = new StringBuilder();
        double pageHeight = Mm(options.PageHeightMm);
        double margin = Mm(options.MarginMm);
        double gap = Mm(options.GapMm);
        // Card width is what remains after both margins and the gaps between columns. With the
        // defaults: 595.276 − 56.693 − 5.669 = 532.913 points over 2 columns, about 266.46 points
        // per card. Height works the same way and gives about 126.14 points per card.
        double cardW = (Mm(options.PageWidthMm) - margin * 2d - gap * (options.Columns - 1)) / options.Columns;
        double cardH = (Mm(options.PageHeightMm) - margin * 2d - gap * (options.Rows - 1)) / options.Rows;

        for (int i = 0; i < items.Count; i++)
        {
            // Cards fill row by row: with 2 columns, item 3 lands in row 1, column 1.
            int row = i / options.Columns;
            int col = i % options.Columns;
            // For row 0 with the defaults, y = 841.89 − 28.35 − 126.14 = 687.40, the bottom edge
            // of the top card.
            double x = margin + col * (cardW + gap);
            // PDF y=0 is bottom-left, while the UI-style layout pass thinks in top-left.
            double y = pageHeight - margin - (row + 1) * cardH - row * gap;
            DrawCard(content, items[i], x, y, cardW, cardH, options.DrawCutLines);
        }
        return content.ToString();
    }

    private static void DrawCard(StringBuilder b, IdCardPrintItem item, double x, double y, double width, double height, bool drawCutLines)
    {
        // Strokes a light grey outline around the card's whole cell: RG sets the stroke colour and
        // "re S" strokes the rectangle.
        if (drawCutLines) b.AppendLine("0.75 0.75 0.75 RG").AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} re S\n", F(x), F(y), F(width), F(height));

        // Four centred lines run down from the top inside a 4 mm pad. Two small labels sit in the
        // bottom corners, and a 15 mm barcode starts 7 mm above the bottom edge.
        double pad = Mm(4);
        double centerX = x + width / 2;
        double top = y + height - pad;

        TextCentered(b, item.Employee.EmployerName, 11, centerX, top - Mm(2));
        TextCentered(b, item.Employee.FarmName, 8, centerX, top - Mm(7));
        // Worker IDs are drawn at 18 pt and other encodings at 22 pt.
        TextCentered(b, item.IdentityDisplay, item.Encoding == IdCardEncoding.WorkerId ? 18 : 22, centerX, top - Mm(15));
        TextCentered(b, item.Employee.DisplayName, 9, centerX, top - Mm(21));
        Text(b, item.EncodingLabel, 8, x + pad, y + Mm(3));
        TextRight(b, item.ExpectedScan, 8, x + width - pad, y + Mm(3));

        var barcode = new Scancode(item.BarcodeType, item.BarcodeValue);
        DrawCode128(b, barcode, x + pad, y + Mm(7), width - pad * 2, Mm(15));
    }

    /// <summary>
    /// Splits the width into equal modules and adds ten quiet-zone modules on each side. For
    /// example, 100 modules of runs in 200 points gives 200/120 ≈ 1.667 points per module, and the
    /// first run starts 16.67 points in. Only bars are filled; spaces just move the cursor.
    /// </summary>
    private static void DrawCode128(StringBuilder b, Scancode barcode, double x, double y, double width, double height)
    {
        var runs = Code128VectorPattern.GetRuns(barcode.Type, barcode.Value);
        int totalModules = runs.Sum(a => a.Modules);
        int quietModules = 10;
        double module = width / (totalModules + quietModules * 2);
        double cursor = x + module * quietModules;
        // Sets the fill colour to black for the bar rectangles that follow.
        b.AppendLine("0 0 0 rg");
        foreach (var run in runs)
        {
            double runWidth = run.Modules * module;
            if (run.IsBar) b.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} re f\n", F(cursor), F(y), F(runWidth), F(height));
            cursor += runWidth;
        }
    }

    /// <summary>
    /// Width is estimated at 0.45 × font size per character, not measured from font metrics. A
    /// 10-character string at 10 pt counts as 45 points, so it starts 22.5 points left of centre.
    /// </summary>
    private static void TextCentered(StringBuilder b, string text, double size, double x, double y)
    {
        double approx = PdfText(text).Length * size * 0.45;
        Text(b, text, size, x - approx / 2, y);
    }

    /// <summary>
    /// Uses the same width estimate, so the text ends at about x.
    /// </summary>
    private static void TextRight(StringBuilder b, string text, double size, double x, double y)
    {
        double approx = PdfText(text).Length * size * 0.45;
        Text(b, text, size, x - approx, y);
    }

    /// <summary>
    /// Writes one text object that uses font resource F1, which Save maps to Helvetica. Td sets the
    /// baseline start in points from the bottom left.
    /// </summary>
    private static void Text(StringBuilder b, string text, double size, double x, double y)
    {
        b.AppendFormat(CultureInfo.InvariantCulture, "BT /F1 {0} Tf {1} {2} Td ({3}) Tj ET\n", F(size), F(x), F(y), PdfText(text));
    }

    /// <summary>
    /// Backslashes and parentheses get a backslash in front so they stay valid inside a PDF literal
    /// string. Blank or whitespace-only text becomes empty.
    /// </summary>
    private static string PdfText(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return "";
        var sb = new StringBuilder(text.Length);
        foreach (char ch in text)
        {
            // Characters outside ASCII fall back to '?' rather than
            // silently corrupting the whole content stream.
            if (ch == '\\' || ch == '(' || ch == ')') sb.Append('\\');
            sb.Append(ch < 128 ? ch : '?');
        }
        return sb.ToString();
    }

    /// <summary>Small PDF 1.4 writer for text and vector card sheets.</summary>
    private sealed class SimplePdfDocument
    {
        private readonly double pageWidth;
        private readonly double pageHeight;
        /// <summary>
        /// One content stream per page, kept in the order pages were added.
        /// </summary>
        private readonly List<string> pages = new();

        public SimplePdfDocument(double pageWidth, double pageHeight)
        {
            this.pageWidth = pageWidth;
            this.pageHeight = pageHeight;
        }

        public void AddPage(string content) => pages.Add(content);

        /// <summary>
        /// Each object's number is its list index + 1. Object 1 is the catalog, 2 the page tree and
        /// 3 the font. Each page then adds a content object and a page object, so the first page
        /// uses 4 and 5 and the second 6 and 7.
        /// </summary>
        public byte[] Save()
        {
            var objects = new List<byte[]>();
            var kids = new List<int>();
            // Objects 1 and 2 are reserved now and filled last, because the Kids list is only
            // known once every page object has a number.
            objects.Add(Ascii("")); // catalog placeholder
            objects.Add(Ascii(""));  // pages placeholder
            objects.Add(Ascii("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"));

            foreach (string c in pages)
            {
                byte[] contentBytes = Ascii(c);
                // objects.Count + 1 is the number this object gets once it is added.
                int contentObj = objects.Count + 1;
                // ASCII encodes one byte per character, so /Length equals the content's length in
                // characters.
                objects.Add(Ascii($"<< /Length {contentBytes.Length} >>\nstream\n{c}endstream"));
                int pageObj = objects.Count + 1;
                kids.Add(pageObj);
                objects.Add(Ascii($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {F(pageWidth)} {F(pageHeight)}] /Resources << /Font << /F1 3 0 R >> >> /Contents {contentObj} 0 R >>"));
            }

            objects[0] = Ascii("<< /Type /Catalog /Pages 2 0 R >>");
            objects[1] = Ascii($"<< /Type /Pages /Count {pages.Count} /Kids [{string.Join(" ", kids.Select(n => $"{n} 0 R"))}] >>");

            using var ms = new MemoryStream();
            WriteAscii(ms, "%PDF-1.4\n");
            // Entry 0 stands for object 0, the head of the free list, so that offsets[n] holds the
            // byte position of object n.
            var offsets = new List<long> { 0 };
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(ms.Position);
                WriteAscii(ms, $"{i + 1} 0 obj\n");
                ms.Write(objects[i], 0, objects[i].Length);
                WriteAscii(ms, "\nendobj\n");
            }
            long xref = ms.Position;
            WriteAscii(ms, $"xref\n0 {objects.Count + 1}\n");
            WriteAscii(ms, "0000000000 65535 f \n");
            // Each xref entry is 20 bytes: a ten-digit offset, a five-digit generation, "n", then
            // a space and a newline, as the PDF cross-reference table requires.
            foreach (long offset in offsets.Skip(1)) WriteAscii(ms, $"{offset:0000000000} 00000 n \n");
            // The trailer names object 1 as the root, and startxref gives the byte offset of the
            // xref table.
            WriteAscii(ms, $"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return ms.ToArray();
        }

        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);
        private static void WriteAscii(Stream stream, string text) { byte[] bytes = Ascii(text); stream.Write(bytes, 0, bytes.Length); }
    }
}
