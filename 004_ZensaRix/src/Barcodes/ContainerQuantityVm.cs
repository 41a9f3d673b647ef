/*
 * Builds, previews and prints a single container-quantity barcode from a chosen container
 * definition, a quantity type and a count, encoded with Code128BEncoder. LoadAsync fills the
 * punnet and container lists, then sizes the preview page from the printer queue. After that, each
 * change to ContainerType, QType or Quantity calls setDisplay to rebuild the preview content and
 * caption, then raise to refresh bindings and the print command. ExecutePrint snapshots the same
 * inputs through readInput, so preview and print share getBarcode and getCaption.
 */
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Printing;
using Yummy.Client.DataStore;
using Yummy.Hardware;
using Yummy.List;
using Yummy.Picking;
using Yummy.Types;
using ZensaRix.CommonViews;
using ZensaRix.Printing;
using ZensaRix.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZensaRix.Barcodes
{
    public class ContainerQuantityVM: BindableBase, IBarcodeModule
    {
        private bool hasLoaded = false;
        private readonly RegularPrinter regularPrinter;
        private readonly IPunnetTypeQuery punnetQuery;
        private readonly SimpleLocalQuery<TrayDefinition, int> containerQuery;

        public ContainerQuantityVM()
        {
            title = "Container Quantity";
            quantity = 1;
        }

        /// <summary>
        /// Builds the preview and the commands; title and quantity are assigned to the fields
        /// rather than the properties, so no setDisplay or raise runs during construction.
        /// </summary>
        public ContainerQuantityVM(RegularPrinter regularPrinter, IPunnetTypeQuery punnetQuery, 
            SimpleLocalQuery<TrayDefinition, int> containerQuery)
        {
            this.regularPrinter = regularPrinter;
            this.punnetQuery = punnetQuery;
            this.containerQuery = containerQuery;
            Preview = new BarcodePreviewViewModel(BarcodeType.ContainerQuantity, new Code128BEncoder());
            Preview.Layout.Margin = "3 2";           
            PrintCommand = new DelegateCommand(ExecutePrint, CanPrint);
            ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
            title = "Container Quantity";
            quantity = 1;
        }

        private bool isLoading = false;
        public bool IsLoading => isLoading;

        private string title;
        public string Name => "Container quantity";
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private Code128BEncoder encoder = new Code128BEncoder();
        private int? quantity;
        public int? Quantity
        {
            get => quantity;
            set
            {
                quantity = value;
                OnPropertyChanged(nameof(Quantity));
                setDisplay();
                raise();
            }
        }

        private QuantityType qType = QuantityType.Inner;
        public QuantityType QType
        {
            get => qType;
            set
            {
                qType = value;
                OnPropertyChanged("QType");
                setDisplay();
                raise();
            }
        }


        /// <summary>
        /// Outer is always offered; Inner is added only when a container is selected and its
        /// TrayType has a value, e.g. no container gives [Outer] and a container with a TrayType
        /// gives [Outer, Inner]. The list is rebuilt on each read, which is why ContainerType's
        /// setter raises it.
        /// </summary>
        public IEnumerable<QuantityType> AllowedTypes
        {
            get
            {
                List<QuantityType> types = [];
                types.Add(QuantityType.Outer);
                if (containerType != null)
                {
                    if (containerType.TrayType.HasValue) types.Add(QuantityType.Inner);
                }
                return types;
            }
        }

        private TrayDefinition? containerType;
        public TrayDefinition? ContainerType
        {
            get => containerType;
            set
            {
                containerType = value;
                OnPropertyChanged(nameof(ContainerType));
                OnPropertyChanged(nameof(AllowedTypes));
                setDisplay();
                raise();
            }
        }

        private PunnetType? pun;
        public PunnetType? Pun
        {
            get => pun;
            set
            {
                pun = value;
                OnPropertyChanged(nameof(Pun));
            }
        }



        /// <summary>
        /// LoadAsync replaces these with new collections rather than filling them in place, so it
        /// must raise their property changes itself.
        /// </summary>
        public ObservableCollection<PunnetType> PunnetTypes { get; private set; }
        public ObservableCollection<TrayDefinition> ContainerTypes { get; private set; }

        /// <summary>
        /// Null until both a quantity and a container are set; otherwise it is the getBarcode label
        /// wrapped by the encoder with start and stop characters.
        /// </summary>
        public string? BarcodeText
        {
            get
            {
                if(quantity is null || ContainerType is null) return null;
                return encoder.EncodeWithStartAndStop(getBarcode(containerType.Id, qType, quantity));
            }
        }

        private string? caption;
        public string? Caption
        {
            get => caption;
            set
            {
                caption = value;
                OnPropertyChanged("Caption");
                this.Preview.Caption = caption;
            }
        }

        public BarcodePreviewViewModel Preview { get; private set; }

        public DelegateCommand ChoosePrinterCommand { get; private set; }
        public DelegateCommand PrintCommand { get; private set; }

        /// <summary>
        /// After the user picks a printer, the queue is fetched with false. The page size starts at
        /// 80 by 80 mm converted to dots and is replaced by the queue's own page size when a queue
        /// exists. LoadAsync repeats the same steps.
        /// </summary>
        private async void ExecuteChoosePrinter()
        {
            await regularPrinter.ChoosePrinter();
            var queue = await regularPrinter.GetQueue(false);
            Size dotsPageSize = WpfUnits.MmToDots(new Size(80, 80));
            if (queue != null)
            {
                dotsPageSize = this.regularPrinter.GetPageSizeDots(queue, dotsPageSize, false);
            }
            Preview.Layout.SetPageSize(dotsPageSize);
        }

        private async void ExecutePrint()
        {

            // Inputs are read before the await, so the label matches what was on screen when Print
            // was pressed.
            var inputs = readInput();
            var queue = await regularPrinter.GetQueue(true);
            // Returns before isLoading is set, so a missing queue leaves the command enabled.
            if (queue == null) return;
            List<(string, string)> data = [];
            // isLoading makes CanPrint false, which disables Print until the job has been handed
            // to the printer below.
            isLoading = true;
            PrintCommand.RaiseCanExecuteChanged();
            Scancode? code = getBarcode(inputs.containerType, inputs.qType, inputs.quantity);
            // Relies on CanPrint having required a quantity; this one pair of encoded barcode and
            // caption makes a single label.
            data.Add((encoder.EncodeWithStartAndStop(code), getCaption(inputs.description, inputs.qType, inputs.quantity!.Value)));
            var layout = Preview.Layout;
            // Scale, caption size, padding, rotation, offsets and font all come from the preview
            // layout, so the print follows what the preview shows.
            ShortBarcodeGenerator generator = new(data, layout.ScaleXDouble, layout.ScaleYDouble,
                this.Preview.CaptionSizeDouble, layout.PaddingThickness,
                layout.Rotation, layout.OffsetX, layout.OffsetY, Preview.BarcodeFontFamily);
            this.regularPrinter.Print(generator, queue, Preview.Layout.MarginThickness, Preview.Layout.PageSize);
            isLoading = false;
            PrintCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Print is enabled only when not loading and both a container and a quantity are set;
        /// raise re-evaluates this after each input change.
        /// </summary>
        bool CanPrint()
        {
            if (isLoading) return false;
            if (containerType is null) return false;
            if (!quantity.HasValue) return false;
            return true;
        }

        public async Task LoadAsync()
        {
            isLoading = true;
            raise();
            // Punnet types and container definitions are awaited one after the other, and
            // isLoading stays true meanwhile so Print is disabled.
            var puns = await punnetQuery.GetAllAsync();
            var conts = await containerQuery.GetAllAsync();
            // Keeps punnets whose Archived is null or false, dropping only those marked true.
            this.PunnetTypes = [.. puns.Where(a => !a.Archived.HasValue || a.Archived == false)];
            this.ContainerTypes = [.. conts];
            OnPropertyChanged(nameof(PunnetTypes));
            OnPropertyChanged(nameof(ContainerTypes));
            isLoading = false;
            hasLoaded = true;
            raise();

            // Page sizing happens after isLoading is cleared, so it does not affect CanPrint.
            var queue = await regularPrinter.GetQueue(false);
            Size dotsPageSize = WpfUnits.MmToDots(new Size(80, 80));
            if (queue != null)
            {
                dotsPageSize = this.regularPrinter.GetPageSizeDots(queue, dotsPageSize, false);
            }
            Preview.Layout.SetPageSize(dotsPageSize);
        }

        void setDisplay()
        {
            // Preview.Content takes the raw scancode value, not the encoded text, and is null
            // until a container and a quantity are both set.
            var inputs = readInput();
            var code = getBarcode(inputs.containerType, inputs.qType, inputs.quantity);
            Preview.Content = code?.Value;
            // A cleared quantity shows as 0, and with no container the description interpolates as
            // empty, e.g. "con:, type:in qty:0".
            Caption = getCaption(inputs.description, inputs.qType, inputs.quantity.GetValueOrDefault());
        }

        (int? containerType, string? description, QuantityType qType, int? quantity) readInput()
        {
            // Snapshot of the current inputs, taking the container's Id and Description, or null
            // for both when none is chosen.
            return new(this.containerType?.Id, this.containerType?.Description, this.qType, this.quantity);
        }

        string getCaption(string? description, QuantityType type, int qty)
        {
            string typeDescription = type switch
            {
                QuantityType.Outer => "out",
                QuantityType.Inner => "in",
                _ => "unk",
            };


            // E.g. container "Crate", Outer and 12 give "con:Crate, type:out qty:12".
            return $"con:{description}, type:{typeDescription} qty:{qty}";
        }

        Scancode? getBarcode(int? containerType, QuantityType type, int? quantity)
        {
            if (!containerType.HasValue) return null;
            if (!quantity.HasValue) return null;

            return Yummy.Picking.ContainerQuantity.MakeContainerQuantityLabel(containerType.Value, (int)type, quantity.Value);
        }

        /// <summary>
        /// Refreshes the properties that depend on the inputs or on the loading state, then
        /// re-evaluates whether Print is enabled.
        /// </summary>
        void raise()
        {
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(Caption));
            OnPropertyChanged(nameof(BarcodeText));
            PrintCommand.RaiseCanExecuteChanged();
        }
    }
}
