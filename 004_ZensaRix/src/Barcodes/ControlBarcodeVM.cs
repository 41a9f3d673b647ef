/*
 * Lets the user pick one of the fixed codes from BarcodeXLabels.GetControlCodes and print it as a
 * plain barcode. The list is wrapped in a ListCollectionView, and its current item copies
 * CodeTitle and Code into Title and Content. BarcodeText re-encodes Content with the current BType
 * through RetroEncoder on each read. ExecutePrint hands Title and that text to
 * PlainBarcodeGenerator with an empty caption.
 */
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using Yummy.Client.DataStore;
using Yummy.Hardware;
using Yummy.List;
using Yummy.Types;
using ZensaRix.Printing;

namespace ZensaRix.Barcodes
{
    public class ControlBarcodeVM : BindableBase, IBarcodeModule
    {
        private bool hasLoaded = false;

        public ControlBarcodeVM()
        {
            title = "CONFIRM";
            content = "CNFRM";
            btype = BarcodeType.XLabel;
        }


        private readonly PlainBarcodeGenerator plainGenerator;
        private ObservableCollection<BarcodeDisplayVM> xlabels;
        public ControlBarcodeVM(PlainBarcodeGenerator plainGenerator)
        {
            this.plainGenerator = plainGenerator;
            // Created without a can-execute predicate, so Print is always enabled.
            PrintCommand = new DelegateCommand(ExecutePrint);
            ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
            this.xlabels = new(BarcodeXLabels.GetControlCodes());
            XLabels = new(xlabels);
            XLabels.CurrentChanged += XLabels_CurrentChanged;
            // A new ListCollectionView already sits on its first item, so MoveCurrentToFirst may
            // not raise CurrentChanged; the handler is called directly to load the first code's
            // title and content.
            XLabels.MoveCurrentToFirst();
            XLabels_CurrentChanged(XLabels, EventArgs.Empty);
        }

        private void XLabels_CurrentChanged(object? sender, EventArgs e)
        {
            // Does nothing when no item is current, e.g. with an empty list, so Title and Content
            // keep their previous values.
            if (XLabels.CurrentItem is BarcodeDisplayVM x)
            {
                this.Title = x.CodeTitle;
                this.Content = x.Code;
            }
        }


        private bool isLoading = false;
        public bool IsLoading => isLoading;

        private string title;
        public string Name => "Control";
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string content;
        public string Content
        {
            get => content;
            set
            {
                content = value;
                OnPropertyChanged(nameof(Content));
                // BarcodeText is derived from Content, so its binding is refreshed here too.
                OnPropertyChanged(nameof(BarcodeText));
            }
        }


        private RetroEncoder encoder = new RetroEncoder();

        private BarcodeType btype = BarcodeType.XLabel;
        public BarcodeType BType
        {
            get => btype;
            set
            {
                btype = value;
                OnPropertyChanged(nameof(BType));
                OnPropertyChanged(nameof(this.BarcodeText));
            }
        }

        public ListCollectionView XLabels { get; private set; }


        /// <summary>
        /// Built fresh on each read from BType and Content, e.g. the XLabel type with CNFRM, then
        /// wrapped with start and stop characters.
        /// </summary>
        public string BarcodeText
        {
            get
            {
                Scancode code = new Scancode(btype, content);
                return encoder.EncodeWithStartAndStop(code);
            }
        }

        public DelegateCommand ChoosePrinterCommand { get; private set; }
        public DelegateCommand PrintCommand { get; private set; }

        private async void ExecuteChoosePrinter()
        {
            await plainGenerator.ChoosePrinter();
        }

        private async void ExecutePrint()
        {
            var control = plainGenerator.CreateControl(this.Title, this.BarcodeText, string.Empty);
            await plainGenerator.Print(control);
        }

        bool CanPrint()
        {
            return true;
        }

        /// <summary>
        /// Nothing is fetched: IsLoading is raised as true and then false with no await between, so
        /// the method completes synchronously.
        /// </summary>
        public async Task LoadAsync()
        {
            isLoading = true;
            raise();

            isLoading = false;
            hasLoaded = true;
            raise();
        }

        void raise()
        {
            OnPropertyChanged(nameof(IsLoading));
        }
    }
}
