/*
 * Prints a free-form barcode card from text the user types. Content and BType together give
 * BarcodeText, the scancode encoded with start and stop characters. Printing passes Title,
 * BarcodeText and Caption to PlainBarcodeGenerator, which fills a PlainCard and prints it. No data
 * is loaded; LoadAsync only switches IsLoading on and off.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using Prism.Commands;
using System.Threading.Tasks;
using Yummy.Types;
using Yummy.Hardware;

namespace ZensaRix.Barcodes
{

    public class PlainBarcodeVM : BindableBase, IBarcodeModule
    {
        bool hasLoaded = false;
        bool isLoading = false;
        readonly PlainBarcodeGenerator plainGenerator;

        string title, caption, content;
        /// <summary>
        /// Neither constructor sets it, so it holds the enum's default value until BType is
        /// assigned.
        /// </summary>
        BarcodeType btype;
        Yummy.Hardware.RetroEncoder encoder = new Yummy.Hardware.RetroEncoder();

        // @Ctor

        public PlainBarcodeVM()
        {
            title = "Field 5";
            content = "F00005";
            caption = "F00005";

        }
        public PlainBarcodeVM(PlainBarcodeGenerator plainGenerator)
        {
            this.plainGenerator = plainGenerator;
            // The command is created without a CanExecute callback, so it stays enabled even when
            // the text is empty.
            PrintCommand = new DelegateCommand(ExecutePrint);
            ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
        }

        // @UI

        public new bool IsLoading { get => isLoading; }
        public string Name => "Plain";
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }
        public string Caption
        {
            get => caption;
            set
            {
                caption = value;
                OnPropertyChanged("Caption");
            }
        }
        public string Content
        {
            get => content;
            set
            {
                content = value;
                OnPropertyChanged("Content");
                // BarcodeText is computed from Content and the type, so both setters also notify
                // it to refresh its bindings.
                OnPropertyChanged("BarcodeText");
            }
        }
        public BarcodeType BType
        {
            get => btype;
            set
            {
                btype = value;
                OnPropertyChanged("BType");
                OnPropertyChanged("BarcodeText");
            }
        }

        // @Barcode

        public string BarcodeText
        {
            get
            {
                // Recomputed on every read from btype and content; nothing is cached.
                return encoder.EncodeWithStartAndStop(new Scancode(btype, content));

            }
        }

        // @Commands

        public DelegateCommand ChoosePrinterCommand { get; private set; }
        public DelegateCommand PrintCommand { get; private set; }

        private async void ExecuteChoosePrinter()
        {
            await plainGenerator.ChoosePrinter();
        }
        private async void ExecutePrint()
        {
            var c = plainGenerator.CreateControl(Title, BarcodeText, caption);
            // The card carries the encoded BarcodeText, not the raw Content.
            await plainGenerator.Print(c);
        }
        private bool CanPrint()
        {
            return true;
        }

        // @Nav-in

        public async Task LoadAsync()
        {
            isLoading = true;
            // With no await in between, both notifications fire within the same synchronous call.
            raise();

            isLoading = false;
            hasLoaded = true;
            raise();
        }
        private void raise()
        {
            OnPropertyChanged("IsLoading");
        }

    }
}
