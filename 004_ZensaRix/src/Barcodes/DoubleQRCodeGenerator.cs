/*
 * Produces printable pages that each hold two QR-code cards side by side, built from a list of
 * image bytes and captions. PageCount pairs the items. GetPage fills a DoubleQRCard by finding its
 * named children: item pageNumber × 2 goes to the left card, the next item, when one exists, goes
 * to the right card, and the delimiter is sized to the gap. ApplyTransforms gives each card the
 * scale, offset, padding, QR side and caption font size captured by the constructor. Elements not
 * found by name are skipped, and exceptions during filling are swallowed, so a partly filled page
 * is still returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Yummy.Hardware;
using ZensaRix.Printing;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes
{
    public class DoubleQRCodeGenerator : IPrintControlGenerator
    {
        /// <summary>
        /// Key for the caption area
        /// </summary>
        public const string TitleXamlElementName = "titleContent";

        /// <summary>
        /// Key for the barcode Scale Transform
        /// </summary>
        public const string ScaleTransformXamlElementName = "scaleTransform";

        /// <summary>
        /// Key for the barcode Rotate Transform
        /// </summary>
        public const string RotateTransformXamlElementName = "rotateTransform";

        /// <summary>
        /// Key for the the barcode Translate Transform
        /// </summary>
        public const string TranslateTransformXamlElementName = "translateTransform";

        /// <summary>
        /// Name of the Image that receives the bitmap made from each item's bytes.
        /// </summary>
        public const string BarcodeContentXamlElementName = "barcodeContent";


        /// <summary>
        /// Key for the caption
        /// </summary>
        public const string CaptionXamlElementName = "captionContent";

        /// <summary>
        /// Name of the Viewbox whose width and height are both set to the QR side.
        /// </summary>
        public const string QRCodeFrameXamlElementName = "imageBox";

        /// <summary>
        /// Names of the two QRCodeCard children of a DoubleQRCard, filled left first and then
        /// right.
        /// </summary>
        public const string LeftQRCodeXamlElementName = "LeftCode";

        public const string RightQRCodeXamlElementName = "RightCode";

        /// <summary>
        /// Name of the Viewbox between the cards, whose width is set to the gap size.
        /// </summary>
        public const string DelimiterXamlElementName = "Delimiter";

        private readonly (byte[] image, string caption)[] data;

        /// <summary>
        /// Two items per page, rounding up: 5 items give 5 / 2 + 5 % 2 = 3 pages, and no items give
        /// 0.
        /// </summary>
        public int PageCount => data.Count() / 2 + data.Count() % 2;

        private double scaleX;
        private double scaleY;
        private double offsetX;
        private double offsetY;
        private double captionFontSize;
        private double qrSide;
        private double gapSize;
        private Thickness padding;

        public DoubleQRCodeGenerator(IEnumerable<(byte[] image, string caption)> data, double scaleX, double scaleY,
            double captionFontSize, Thickness padding, double rotation,
      double offsetX, double offsetY, double qrSide, double gapSize)
        {
            this.data = data.ToArray();
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.captionFontSize = captionFontSize;
            this.qrSide = qrSide;
            this.gapSize = gapSize;
            this.padding = padding;
        }

        public UIElement GetPage(int pageNumber)
        {
            // pageNumber counts from 0 and must be below PageCount, because data[num] is read
            // before the try block and an index past the end throws.
            var num = pageNumber * 2;
            var (imageContentLeft, captionLeft) = data[num];
            // With 5 items, page 2 takes item 4 on the left and isPage2 is false, so the right
            // card stays empty.
            var isPage2 = num + 1 < (data.Length);
            DoubleQRCard root = new DoubleQRCard();
            try
            {
                if (root.FindName(LeftQRCodeXamlElementName) is QRCodeCard qrCodeLeft)
                {
                    this.ApplyTransforms(qrCodeLeft, imageContentLeft, captionLeft);
                }

                if (isPage2)
                {
                    if (root.FindName(RightQRCodeXamlElementName) is QRCodeCard qrCodeRight)
                    {
                        var (image2, caption2) = data[num + 1];
                        this.ApplyTransforms(qrCodeRight, image2, caption2);
                    }
                }
                if(root.FindName(DelimiterXamlElementName) is Viewbox viewbox)
                {
                    viewbox.Width = gapSize;
                }
            }
            catch { }
            return root;
        }

        private void ApplyTransforms(QRCodeCard root,  byte[]? imageContent, string caption)
        {
            // Padding is set outside the try. Inside it, a throw at one step, such as making the
            // bitmap, skips every later step for that card.
            root.Padding = this.padding;
            try
            {
                if (root.FindName(ScaleTransformXamlElementName) is ScaleTransform scaleTransform)
                {
                    scaleTransform.ScaleX = this.scaleX;
                    scaleTransform.ScaleY = this.scaleY;
                }
                if (root.FindName(TranslateTransformXamlElementName) is TranslateTransform translateTransform)
                {
                    translateTransform.X = this.offsetX;
                    translateTransform.Y = this.offsetY;
                }

                if (root.FindName(BarcodeContentXamlElementName) is Image image)
                {
                    var bitmap = ImageTool.MakeBitmap(imageContent);
                    image.Source = bitmap;
                }
                if(root.FindName(QRCodeFrameXamlElementName) is Viewbox viewbox)
                {
                    viewbox.Width = this.qrSide;
                    viewbox.Height = this.qrSide;
                }
                if (root.FindName(CaptionXamlElementName) is TextBlock caption_block)
                {
                    caption_block.Text = caption;
                    caption_block.FontSize = captionFontSize;
                }
            }
            catch (System.Exception){ }
        }
    }
}
