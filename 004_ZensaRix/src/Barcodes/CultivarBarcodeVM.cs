/*
 * Lists cultivars from the cultivar query and prints the selected one as a barcode with a title
 * and caption. Selecting a cultivar in the ListCollectionView copies its description into Title
 * and its zero-padded id into Content. BarcodeText encodes Content as a Cultivar scancode on each
 * read. Every input setter re-evaluates PrintCommand, whose CanPrint needs content plus a title or
 * caption. LoadAsync refills the same backing collection, so the view stays attached to it.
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
    public class CultivarBarcodeVM : BindableBase, IBarcodeModule
    {
        public CultivarBarcodeVM()
        {
            title = "Jalapeno";
            content = "V00005";
            caption = "V00005";
        }


        private readonly PlainBarcodeGenerator plainGenerator;
        private readonly ICultivarQuery cultQuery;
        public CultivarBarcodeVM(PlainBarcodeGenerator plainGenerator, ICultivarQuery cultQuery)
        {
            this.plainGenerator = plainGenerator;
            this.cultQuery = cultQuery;
            // Commands are created before the view is hooked up, because the CurrentChanged
            // handler sets Title and Content, and their setters call PrintCommand.
            PrintCommand = new DelegateCommand(ExecutePrint, CanPrint);
            ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
            cultivars = new ObservableCollection<Cultivar>();
            this.Cultivars = new ListCollectionView(cultivars);
            this.Cultivars.CurrentChanged += Cultivars_CurrentChanged;
            // The collection is still empty here, so there is no current item, and Title and
            // Content stay unset until a cultivar is chosen.
            this.Cultivars.MoveCurrentToFirst();
            caption = string.Empty;
        }

        private void Cultivars_CurrentChanged(object? sender, EventArgs e)
        {
            if(Cultivars.CurrentItem is Cultivar cult)
            {
                this.Title = cult.Description;
                // Padded to five digits, e.g. id 42 becomes 00042; ids with more digits keep all
                // of them.
                this.Content = cult.CultivarId.ToString("00000");
            }
        }


        private bool isLoading = false;
        public bool IsLoading => isLoading;

        private string title;
        public string Name => "Cultivar";
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
                PrintCommand.RaiseCanExecuteChanged();
            }
        }

        private string caption;
        public string Caption
        {
            get => caption;
            set
            {
                caption = value;
                OnPropertyChanged(nameof(Caption));
                PrintCommand.RaiseCanExecuteChanged();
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
                OnPropertyChanged(nameof(BarcodeText));
                PrintCommand.RaiseCanExecuteChanged();
            }
        }


        private Code128BEncoder encoder = new Code128BEncoder();

        private BarcodeType btype = BarcodeType.Cultivar;

        private ObservableCollection<Cultivar> cultivars;
        public ListCollectionView Cultivars { get; private set; }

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
            var control = plainGenerator.CreateControl(this.Title, this.BarcodeText, this.caption);
            await plainGenerator.Print(control);
        }

        /// <summary>
        /// Needs non-blank Content and at least one non-blank Title or Caption, e.g. Content 00042
        /// with a blank Title and Caption is refused.
        /// </summary>
        bool CanPrint()
        {
            if (string.IsNullOrWhiteSpace(Content)) return false;
            if (string.IsNullOrWhiteSpace(Title) && string.IsNullOrWhiteSpace(Caption)) return false;
            return true;
        }

        public async Task LoadAsync()
        {
            isLoading = true;
            raise();
            // Inputs are blanked first, so Print stays disabled until a cultivar is selected from
            // the new list.
            this.Title = string.Empty;
            this.Content = string.Empty;
            this.Caption = string.Empty;
            // Cleared and refilled in place rather than replaced, because the ListCollectionView
            // wraps this same instance.
            cultivars.Clear();
            var raw = await cultQuery.GetAllAsync();
            foreach(Cultivar cult in raw)
            {
                cultivars.Add(cult);
            }
            isLoading = false;
            raise();
        }

        void raise()
        {
            OnPropertyChanged(nameof(IsLoading));
        }
    }
}
