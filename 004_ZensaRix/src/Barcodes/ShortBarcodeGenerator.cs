/*
 * Builds one printable card for each pair of barcode text and caption. A printing pipeline reads
 * PageCount and then asks GetPage for each page. The barcode is shown as text in a TextBlock,
 * optionally in a given font. The card's named parts are found through the XAML name constants and
 * set from values fixed at construction. All pages share scale, rotation, offset, padding and
 * caption size; only the text and caption differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZensaRix.Printing;

namespace ZensaRix.Barcodes;

public class ShortBarcodeGenerator : IPrintControlGenerator
{
    public const string TitleXamlElementName = "titleContent";
    public const string ScaleTransformXamlElementName = "scaleTransform";
    public const string RotateTransformXamlElementName = "rotateTransform";
    public const string TranslateTransformXamlElementName = "translateTransform";
    public const string BarcodeContentXamlElementName = "barcodeContent";
    public const string CaptionXamlElementName = "captionContent";

    private readonly (string barcodeText, string caption)[] data;
    private double scaleX;
    private double scaleY;
    private double rotation;
    private double offsetX;
    private double offsetY;
    private double captionFontSize;
    private FontFamily barcodeDisplayFont;
    private Thickness padding;

    /// <summary>
    /// Padding, rotation, offsets and font are optional; with the defaults, the card has no
    /// rotation or offset, and the barcode keeps the font the card gives it.
    /// </summary>
    public ShortBarcodeGenerator(
            IEnumerable<(string barcodeText, string caption)> data,
            double scaleX,
            double scaleY,
            double captionFontSize,
            Thickness padding = default,
            double rotation = 0,
            double offsetX = 0,
            double offsetY = 0,
            FontFamily? barcodeDisplayFont = null) {
        this.data = data.ToArray();
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.offsetX = offsetX;
        this.offsetY = offsetY;
        this.captionFontSize = captionFontSize;
        this.rotation = rotation;
        this.barcodeDisplayFont = barcodeDisplayFont;
        this.padding = padding;
    }

    public int PageCount {
        get {
            return data.Count();
        }
    }

    /// <summary>
    /// Page numbers are zero-based, and one outside the data throws before the try block. Inside
    /// it, parts that are missing or of another type are skipped, and any exception is swallowed,
    /// returning the card as configured so far.
    /// </summary>
    public UIElement GetPage(int pageNumber) {
        (string barcodeText, string caption) = data[pageNumber];
        ShortCard card = new ShortCard();
        card.Padding = padding;
        try {
            // scale
            if (card.FindName(ScaleTransformXamlElementName) is ScaleTransform scale) {
                scale.ScaleX = scaleX;
                scale.ScaleY = scaleY;
            }
            // angle
            if (card.FindName(RotateTransformXamlElementName) is RotateTransform rotate) {
                rotate.Angle = rotation;
            }
            if (card.FindName(TranslateTransformXamlElementName) is TranslateTransform translate) {
                translate.X = offsetX;
                translate.Y = offsetY;
            }
            // barcode
            if (card.FindName(BarcodeContentXamlElementName) is TextBlock barcodeContent) {
                barcodeContent.Text = barcodeText;
                // Without a font, FontFamily is left untouched, so the barcode text keeps whatever
                // font the card gives it.
                if (barcodeDisplayFont != null) {
                    barcodeContent.FontFamily = barcodeDisplayFont;
                }
            }
            // caption
            if (card.FindName(CaptionXamlElementName) is TextBlock captionContent) {
                captionContent.Text = caption;
                captionContent.FontSize = captionFontSize;
            }
        }
        catch (Exception) {
        }
        return card;
    }


}
