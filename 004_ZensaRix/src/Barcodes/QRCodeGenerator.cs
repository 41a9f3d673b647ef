/*
 * Builds one printable QR code card for each entry of image bytes and caption. A printing pipeline
 * reads PageCount and then calls GetPage for each page number. The constructor copies the entries
 * into an array and stores the layout settings. GetPage creates a new QRCodeCard, finds its named
 * parts through the XAML name constants and applies scale, rotation, offset, image, square size
 * and caption. The settings are fixed at construction, so every page shares them and only the
 * image and caption differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZensaRix.Printing;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes;

public class QRCodeGenerator : IPrintControlGenerator
{
    /// <summary>
    /// Snapshot of the entries taken in the constructor, so later changes to the source sequence do
    /// not change the page count or content; index n is page n.
    /// </summary>
    private readonly (byte[] image, string caption)[] data;

    public QRCodeGenerator(
            IEnumerable<(byte[] image, string caption)> data,
            double scaleX,
            double scaleY,
            double captionFontSize,
            Thickness padding,
            double rotation,
            double offsetX,
            double offsetY,
            double qrSide) {
        this.data = data.ToArray();
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.offsetX = offsetX;
        this.offsetY = offsetY;
        this.captionFontSize = captionFontSize;
        this.rotation = rotation;
        this.qrSide = qrSide;
        this.padding = padding;
    }

    public int PageCount {
        get {
            return data.Count();
        }
    }

    public const string TitleXamlElementName = "titleContent";
    public const string ScaleTransformXamlElementName = "scaleTransform";
    public const string RotateTransformXamlElementName = "rotateTransform";
    public const string TranslateTransformXamlElementName = "translateTransform";
    public const string BarcodeContentXamlElementName = "barcodeContent";
    public const string CaptionXamlElementName = "captionContent";
    public const string QRCodeFrameElementName = "imageBox";

    private double scaleX;
    private double scaleY;
    private double rotation;
    private double offsetX;
    private double offsetY;
    private double captionFontSize;
    private double qrSide;
    private Thickness padding;


    public UIElement GetPage(int pageNumber) {
        (byte[] image, string caption) = data[pageNumber];
        QRCodeCard card = new QRCodeCard();
        card.Padding = padding;
        // Each part is looked up by name and skipped when it is absent or of another type; an
        // exception from any step is swallowed, and the card is returned with the settings applied
        // up to that point.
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
            if (card.FindName(BarcodeContentXamlElementName) is Image barcodeContent) {
                var bmp = ImageTool.MakeBitmap(image);
                barcodeContent.Source = bmp;
            }
            if (card.FindName(QRCodeFrameElementName) is Viewbox container) {
                // Width and height both take qrSide, so the code stays square whatever the size of
                // its bitmap.
                container.Width = qrSide;
                container.Height = qrSide;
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
