/*
 * Lets the user pick a field from a locally queried list and print a barcode card for it. Choosing
 * an item in Fields fills Title with its display name, Content with its zero-padded field number
 * and Caption with the matching cultivar's description, and each of those setters re-queries
 * PrintCommand. BarcodeText encodes Content as a FieldNumber scancode with start and stop
 * characters. Printing hands the title, the encoded text and the caption to PlainBarcodeGenerator,
 * which builds and prints the card. LoadAsync fills the field list and the cultivar table, raising
 * IsLoading before and after the fetch.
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
using Yummy.Agronomy;
using Yummy.Hardware;
using Yummy.List;

using Yummy.Logging;
using Yummy.Client.DataStore;

namespace ZensaRix.Barcodes
{

    public class FieldBarcodeVM : BindableBase, IBarcodeModule
    {
        bool isLoading = false;
        readonly PlainBarcodeGenerator plainGenerator;

        /// <summary>
        /// Fixed to FieldNumber, and only BarcodeText reads it, so every code this module prints
        /// uses that type.
        /// </summary>
        BarcodeType btype = BarcodeType.FieldNumber;
        Yummy.Hardware.RetroEncoder encoder = new Yummy.Hardware.RetroEncoder();

        readonly SimpleLocalQuery<FieldSummary, int> fieldQuery;
        readonly ICultivarQuery cultQuery;

        string title, caption, content;
        ObservableCollection<FieldSummary> fieldList;
        /// <summary>
        /// Lookup table for captions, filled by LoadAsync. It is a plain list, so changing it
        /// neither updates the view nor re-runs the caption lookup.
        /// </summary>
        List<Cultivar> cultivars;

        // @Ctor

        public FieldBarcodeVM()
        {
            title = "Field 5";
            content = "F00005";
            caption = "F00005";
        }
        public FieldBarcodeVM(
            PlainBarcodeGenerator plainGenerator,
            SimpleLocalQuery<FieldSummary, int> fieldQuery,
            ICultivarQuery cultQuery)
        {
            this.plainGenerator = plainGenerator;
            this.fieldQuery = fieldQuery;
            this.cultQuery = cultQuery;

            // Passing CanPrint makes the command's enabled state follow the text fields; the
            // Title, Caption and Content setters call RaiseCanExecuteChanged so the command asks
            // again.
            PrintCommand = new DelegateCommand(
                ExecutePrint,
                CanPrint);

            ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);

            cultivars = new List<Cultivar>();
            fieldList = new ObservableCollection<FieldSummary>();
            Fields = new ListCollectionView(fieldList);
            // The handler is attached before MoveCurrentToFirst, so any selection from here on,
            // including this initial one, fills the text fields.
            Fields.CurrentChanged += Fields_CurrentChanged;
            Fields.MoveCurrentToFirst();
        }

        private void Fields_CurrentChanged(object? sender, EventArgs e)
        {
            if (Fields.CurrentItem is FieldSummary fs)
            {
                Title = fs.DisplayName;
                // Pads to at least five digits: 42 becomes "00042", while 123456 stays "123456".
                Content = fs.FieldNumber.ToString("00000");
                // Finds the cultivar whose CultivarGuid equals the field's CultivarId; when none
                // matches, FirstOrDefault gives null for Caption.
                Caption = cultivars.Where(c => c.CultivarGuid == fs.CultivarId)
                    .Select(a => a.Description)
                    .FirstOrDefault()!;
            }
        }

        // @UI

        public new bool IsLoading { get => isLoading; }
        public string Name => "Field";
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged("Title");
                PrintCommand.RaiseCanExecuteChanged();
            }
        }
        public string Caption
        {
            get => caption;
            set
            {
                caption = value;
                OnPropertyChanged("Caption");
                PrintCommand.RaiseCanExecuteChanged();
            }
        }
        public string Content
        {
            get => content;
            set
            {
                content = value;
                OnPropertyChanged("Content");
                OnPropertyChanged("BarcodeText");
                PrintCommand.RaiseCanExecuteChanged();
            }
        }

        // @List

        public ListCollectionView Fields { get; private set; }

        // @Barcode

        public string BarcodeText
        {
            get
            {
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
            // The card receives BarcodeText, the encoded form with start and stop characters, not
            // the raw Content.
            var c = plainGenerator.CreateControl(Title, BarcodeText, caption);
            await plainGenerator.Print(c);
        }
        private bool CanPrint()
        {
            // (is string.Empty) => false
            return !string.IsNullOrWhiteSpace(Content) && (!string.IsNullOrWhiteSpace(Title) || !string.IsNullOrWhiteSpace(Caption));
        }

        // @Nav-in

        public async Task LoadAsync()
        {
            isLoading = true;
            raise();

            Title = string.Empty;
            Content = string.Empty;
            Caption = string.Empty;

            fieldList.Clear();
            cultivars.Clear();

            var li = await fieldQuery.GetAllAsync();
            foreach (var a in li)
                fieldList.Add(a);

            var cullist = await cultQuery.GetAllAsync();
            cultivars.AddRange(cullist);

            isLoading = false;
            raise();
        }
        private void raise()
        {
            OnPropertyChanged("IsLoading");
        }

    }
}
