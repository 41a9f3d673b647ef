/*
 * Prints a PDF file by rasterising its pages and sending each image to a printer queue as its own
 * one-page job through RegularPrinter. The path is checked and the queue resolved, possibly via
 * the printer dialog. PDFtoImage renders the bytes into SkiaSharp bitmaps, and each bitmap is
 * PNG-encoded into a frozen WPF BitmapSource. That image is wrapped in a white ContentControl
 * sized from the render DPI and printed with zero margin at that size. Failures come back as a
 * failed ResultMessage, and thrown exceptions are logged as well.
 */
using PDFtoImage;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Yummy.App;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.Printing;

/// <summary>
/// Sends a PDF file to a Windows printer as raster pages using PDFtoImage + SkiaSharp.
/// </summary>
public static class PdfPrintTool
{
    public const int DefaultRenderDpi = 300;

    public static async Task<ResultMessage> PrintAsync(
        string printerKey,
        string pdfPath,
        IAppConfig localUserConfig,
        ILoggerFacade log)
    {
        // Delegates with default options, which print every page at DefaultRenderDpi.
        return await PrintAsync(printerKey, pdfPath, localUserConfig, log, new PdfPrintOptions());
    }

    public static async Task<ResultMessage> PrintAsync(
        string printerKey,
        string pdfPath,
        IAppConfig localUserConfig,
        ILoggerFacade log,
        PdfPrintOptions options)
    {
        if (string.IsNullOrWhiteSpace(pdfPath) || !File.Exists(pdfPath))
            return ResultMessage.Fail($"PDF file not found: {pdfPath}");

        // A null options object falls back to the defaults rather than failing.
        options ??= new PdfPrintOptions();

        try
        {
            var printer = new RegularPrinter(printerKey, localUserConfig, log);
            // Passing true lets GetQueue open the print dialog when the stored printer cannot be
            // found; a cancelled dialog gives null.
            var queue = await printer.GetQueue(true);
            if (queue is null)
                return ResultMessage.Fail("No printer selected.");

            byte[] pdfBytes = await File.ReadAllBytesAsync(pdfPath);
            var renderOptions = new PDFtoImage.RenderOptions
            {
                Dpi = options.Dpi,
                UseTiling = true,
                WithAspectRatio = true,
            };

            int printed = 0;
            // With PrintAllPages false, only the single page at FirstPageIndex is rendered, still
            // at options.Dpi.
            IEnumerable<SKBitmap> bitmaps = options.PrintAllPages
                ? Conversion.ToImages(pdfBytes, options: renderOptions)
                : Conversion.ToImages(pdfBytes, new[] { options.FirstPageIndex }, options: renderOptions);

            foreach (var skBitmap in bitmaps)
            {
                // Null bitmaps are skipped and not counted, so a run that yields only nulls ends
                // in the no-pages failure.
                if (skBitmap is null)
                    continue;

                // Disposes each native Skia bitmap at the end of its iteration, once it has been
                // copied into the WPF image.
                using var _ = skBitmap;
                var bitmapSource = ToBitmapSource(skBitmap);
                var printable = CreatePrintableControl(bitmapSource, options.Dpi);
                var pageSize = new Size(printable.Width, printable.Height);

                // RegularPrinter.Print(control, q, margin, pageSize) writes one DocumentPaginator.
                // Passing the fixed-size container avoids WPF pagination logic re-stretching this raster page.
                printer.Print(printable, queue, new Thickness(0), pageSize);
                printed++;
            }

            if (printed == 0)
                return ResultMessage.Fail("PDFtoImage returned no printable pages.");

            return ResultMessage.EmptySuccess;
        }
        catch (Exception ex)
        {
            log?.Error($"Raster PDF print failed: {ex}");
            return ResultMessage.Fail(ex.Message);
        }
    }

    private static ContentControl CreatePrintableControl(BitmapSource source, int dpi)
    {
        // Pixels are converted to WPF units at 96 per inch. A 2480-pixel-wide page rendered at 300
        // DPI becomes 2480 × 96 / 300 = 793.6 units. A dpi of zero divides by zero and gives an
        // infinite size.
        var width = source.PixelWidth * 96d / dpi;
        var height = source.PixelHeight * 96d / dpi;
        return new ContentControl
        {
            Width = width,
            Height = height,
            Background = Brushes.White,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Stretch,

            Content = new Image
            {
                Source = source,
                Stretch = Stretch.Uniform,
                SnapsToDevicePixels = true,
            }
        };
    }

    private static BitmapSource ToBitmapSource(SKBitmap bitmap)
    {
        using var image = SKImage.FromBitmap(bitmap);
        using var encoded = image.Encode(SKEncodedImageFormat.Png, quality: 100);
        using var stream = new MemoryStream(encoded.ToArray());
        // OnLoad reads the whole stream at once, so the using-scoped MemoryStream can be disposed
        // on return. Freeze makes the bitmap immutable and usable from other threads.
        var src = BitmapFrame.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
        src.Freeze();
        return src;
    }
}

public sealed class PdfPrintOptions
{
    /// <summary>
    /// Read only when PrintAllPages is false.
    /// </summary>
    public int FirstPageIndex { get; set; } = 0;
    public int Dpi { get; set; } = PdfPrintTool.DefaultRenderDpi;
    public bool PrintAllPages { get; set; } = true;
}
