/*
 * Wraps a RegularPrinter for plain barcode cards. CreateControl builds a PlainCard and writes the
 * title, barcode text and caption into TextBlocks it finds by x:Name. The remaining members pass
 * printer choice, queue lookup, page size and printing straight through to RegularPrinter. View
 * models call CreateControl first and hand the returned control to one of the Print overloads.
 */
using System;
using System.Printing;
using System.Threading.Tasks;

using System.Windows;
using WpfControl = System.Windows.Controls.Control;

using Yummy.Logging;
using Yummy.Hardware;
using Yummy.App;

using ZensaRix.CommonViews;
using ZensaRix.Printing;


namespace ZensaRix.Barcodes
{
    // @Dependencies: RegularPrinter

    public class PlainBarcodeGenerator
    {
        public const string PrinterKey = "PlainBarcodePrinter";

        /// <summary>
        /// These names must equal the x:Name values in the PlainCard XAML; CreateControl looks up
        /// the title, barcode and caption names.
        /// </summary>
        public const string TitleXamlElementName = "titleContent";
        public const string ScaleTransformXamlElementName = "scaleTransform";
        public const string RotateTransformXamlElementName = "rotateTransform";
        public const string TranslateTransformXamlElementName = "translateTransform";
        public const string BarcodeContentXamlElementName = "barcodeContent";
        public const string CaptionXamlElementName = "captionContent";

        readonly ILoggerFacade log;
        readonly IAppConfig localUserConfig;
        bool isLoaded;

        readonly RegularPrinter reg;

        public PlainBarcodeGenerator(RegularPrinter reg)
        {
            this.reg = reg;
        }

        public Task<bool> ChoosePrinter()
        {
            return reg.ChoosePrinter();
        }


        /// <summary>
        /// create a UI without the scanner and scaling.
        /// </summary>
        public WpfControl CreateControl(
            string title, string barcodeContent, string caption)
        {
            var pc = new PlainCard();
            try
            {
                // FindName returns null for an unknown name, so the pattern test fails and that
                // field keeps its XAML default. A name that belongs to an element other than a
                // TextBlock is skipped the same way.
                if (pc.FindName(PlainBarcodeGenerator.TitleXamlElementName) is
                    System.Windows.Controls.TextBlock textTitle)
                {
                    textTitle.Text = title;
                }

                if (pc.FindName(PlainBarcodeGenerator.BarcodeContentXamlElementName) is
                    System.Windows.Controls.TextBlock tbk)
                {
                    tbk.Text = barcodeContent;
                }

                if (pc.FindName(PlainBarcodeGenerator.CaptionXamlElementName) is
                    System.Windows.Controls.TextBlock tbk1)
                {
                    tbk1.Text = caption;
                }

            }
            catch (Exception)
            {

            }
            // Any exception while filling is swallowed, so the card comes back with whatever
            // fields were set before it.
            return pc;
        }



        // @Rawutil

        public Task<PrintQueue> GetQueue(bool choosePrinter=true)
        {
            return reg.GetQueue(choosePrinter);
        }
        public Size GetPageSizeDots(PrintQueue q, Size defaultSizeDots)
        {
            // The third argument is fixed to false here.
            return reg.GetPageSizeDots(q, defaultSizeDots, false);
        }
        public Task Print(WpfControl control)
        {
            return reg.Print(control);
        }
        public Task Print(WpfControl control, Thickness margin)
        {
            return reg.Print(control, margin, false);
        }
        public void Print(WpfControl control, PrintQueue q, Thickness margin, Size pageSize)
        {
            reg.Print(control, q, margin, pageSize);
        }
            
    }

}
