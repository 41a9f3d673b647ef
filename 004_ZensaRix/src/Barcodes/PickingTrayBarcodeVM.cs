/*
 * Builds and prints tray barcodes from a typed tray number or from a tray definition picked in a
 * sorted list. Selecting a definition writes its RangeStart into TrayInput, and every change to
 * TrayInput runs setDisplay, which parses the number, builds the tray barcode and sets Content and
 * Caption. Those setters forward their values to Preview, which also holds the layout used for
 * printing. Printing parses the input again, encodes it with start and stop characters, and passes
 * it with the caption and Preview's layout to RegularPrinter through a ShortBarcodeGenerator. The
 * page size comes from the current print queue, falling back to an 80 mm square.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

using Prism.Commands;

using Yummy.Types;
using Yummy.App;
using Yummy.Client.DataStore;

using Yummy.Hardware;
using Yummy.Picking;




using Yummy.Logging;

using ZensaRix.CommonViews;
using ZensaRix.Printing;
using ZensaRix.Utils;


namespace ZensaRix.Barcodes
{

    public class PickingTrayBarcodeVM : BindableBase, IBarcodeModule
    {
        const double uiWidth = 290.0;
        const double uiHeight = 100.0;

        bool hasLoaded = false;
        bool isLoading = false;

        readonly RegularPrinter regularPrinter;
        readonly SimpleLocalQuery<TrayDefinition, int> trayDefQuery;

        FarmAppSettings farmApp;

        string trayInput;

        string title, caption, content;
        ObservableCollection<TrayDefinition> trayList;

        readonly RetroEncoder encoder = new RetroEncoder();

        string scaleX = "1";
        BarcodeType btype = BarcodeType.Tray;

        public PickingTrayBarcodeVM()
        {
            var r = TrayDefinition.MakeTrayBarcode(300);
            title = "Title";
            content = r.Value;
            caption = "TRAY 300";
        }
        public PickingTrayBarcodeVM(
            RegularPrinter regularPrinter,
            SimpleLocalQuery<TrayDefinition, int> trayDefQuery,
            FarmAppSettings farmApp)
        {
            this.regularPrinter = regularPrinter;
            this.trayDefQuery = trayDefQuery;
            this.farmApp = farmApp;

            // Preview
            Preview = new BarcodePreviewViewModel(BarcodeType.Tray, new RetroEncoder());

            PrintCommand = new DelegateCommand(ExecutePrint);
            ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);

            trayList = new ObservableCollection<TrayDefinition>();
            TrayDefs = new ListCollectionView(trayList);
            TrayDefs.CurrentChanged += TrayDefs_CurrentChanged;
            // Preview and TrayDefs must already exist here: the selection handler calls
            // setDisplay, which reads TrayDefs and whose setters write into Preview.
            TrayDefs.MoveCurrentToFirst();

        }

        // @Handling UI from the picking tray table

        private void TrayDefs_CurrentChanged(object? sender, EventArgs e)
        {
            // on input line
            if (this.TrayDefs.CurrentItem is TrayDefinition td)
            {
                // For example, a definition with RangeStart 300 sets TrayInput to "300", and the
                // TrayInput setter already rebuilds the display before setDisplay runs again
                // below.
                TrayInput = td.RangeStart.ToString();
            }

            setDisplay();
        }

        // destructure (input,display)
        private void setDisplay()
        {
            var (input, disp) = readInput();
            // Zero covers both an unparsable entry and a literal 0; any other value, negative ones
            // included, goes on to MakeTrayBarcode.
            if (input == 0)
            {
                Content = ""; Caption = "";
                return;
            }

            var code = TrayDefinition.MakeTrayBarcode(input);

            Content = code.Value;
            Caption = disp ?? "";

        }
        private (int input, string? display) readInput()
        {
            // For example, "abc" or an empty entry gives 0, and "300" gives 300.
            if (!int.TryParse(trayInput, out var v))
                v = 0;

            string dis;
            // The caption uses the selected definition's Description even when the typed number
            // lies outside its range. Only with no selection is it "TRAY" plus the number, for
            // example "TRAY 300".
            if (TrayDefs.CurrentItem is TrayDefinition td)
            {
                dis = td.Description;
            }
            else
            {
                dis = $"TRAY {v}";
            }
            return (v, dis);
        }


        // @UI

        public new bool IsLoading { get => isLoading; }

        public string TrayInput
        {
            get => trayInput;
            set
            {
                trayInput = value;
                OnPropertyChanged("TrayInput");
                setDisplay();
            }
        }
        public string Name => "Picking tray";
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged("Title");
                Preview.Title = title;
            }
        }
        public string Caption
        {
            get => caption;
            set
            {
                caption = value;
                OnPropertyChanged("Caption");
                Preview.Caption = caption;
            }
        }
        public string Content
        {
            get => content;
            set
            {
                content = value;
                OnPropertyChanged("Content");
                Preview.Content = content;
            }
        }

        // @List-coll

        public ListCollectionView TrayDefs { get; private set; }

        public BarcodePreviewViewModel Preview { get; private set; }

        // @Commands

        public DelegateCommand ChoosePrinterCommand { get; private set; }

        public DelegateCommand PrintCommand { get; private set; }

        private async void ExecuteChoosePrinter()
        {
            await regularPrinter.ChoosePrinter();

            // After the choice, the queue is read again with the choosePrinter flag set to false,
            // and its page size in dots replaces the preview's. With no queue, the 80 mm square
            // default is used.
            var q = await this.regularPrinter.GetQueue(false);
            var defaultSize = WpfUnits.MmToDots(new Size(80.0, 80.0));
            if (q != null)
            {
                defaultSize = regularPrinter.GetPageSizeDots(q, defaultSize, false);
            }

            Preview.Layout.SetPageSize(defaultSize);
        }


        private async void ExecutePrint()
        {
            var (input, disp) = this.readInput();
            // Zero stands for unparsable or empty input, for which the preview is blank.
            if (input == 0)
                return;

            // Passes true for the flag that PlainBarcodeGenerator's wrapper names choosePrinter;
            // when no queue comes back, nothing is printed.
            var q = await this.regularPrinter.GetQueue(true);
            if (q == null)
                return;

            // The generator takes a list of (encoded barcode, caption) pairs, and this print
            // supplies exactly one.
            List<(string, string)> li = new List<(string, string)>();

            // Rebuilt from the parsed input rather than Content, so it matches even if Content was
            // edited.
            var code = TrayDefinition.MakeTrayBarcode(input);
            var text = Caption;

            li.Add((encoder.EncodeWithStartAndStop(code), text));

            var l = Preview.Layout;
                        
            // Scale, padding, rotation and offsets come from Preview.Layout and the caption size
            // from Preview, so the printout follows the preview's current settings.
            var generator = new ShortBarcodeGenerator(li,
                l.ScaleXDouble, l.ScaleYDouble,
                captionFontSize: Preview.CaptionSizeDouble,
                l.PaddingThickness, l.Rotation, l.OffsetX, l.OffsetY);
            regularPrinter.Print(generator, q, Preview.Layout.MarginThickness, Preview.Layout.PageSize);

        }
        private bool CanPrint()
        {
            return true;
        }

        // @Nav-in

        public async Task LoadAsync()
        {
            isLoading = true;
            raise();

            trayList.Clear();
            var traylist = await this.trayDefQuery.GetAllAsync();

            // Sorted ascending by RangeStart: for example, starts 500, 100 and 300 load as 100,
            // 300, 500.
            traylist.OrderBy(a => a.RangeStart).ToList().ForEach(def => trayList.Add(def));
            isLoading = false;
            hasLoaded = true;
            // Selecting the first definition, the one with the lowest start, runs the selection
            // handler, which fills TrayInput and the display.
            TrayDefs.MoveCurrentToFirst();

            raise();


            // The page size is looked up only after IsLoading has been cleared, with choosePrinter
            // set to false.
            var q = await this.regularPrinter.GetQueue(false);
            var defaultSize = WpfUnits.MmToDots(new Size(80.0, 80.0)); 
            if (q != null)
            {
                defaultSize = regularPrinter.GetPageSizeDots(q, defaultSize, false);
            }

            Preview.Layout.SetPageSize(defaultSize);
        }
        private void raise()
        {
            OnPropertyChanged("IsLoading");
        }

    }
}
