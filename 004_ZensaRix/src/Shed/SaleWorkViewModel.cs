/*
 * Holds the sale the shed is working on and its pallets. Load takes the pallets from the sale
 * object. Refresh re-reads recent pallets from PalletLocalQuery and keeps those carrying the
 * sale's number. TryToAddPallet sends a PalletAddedToSaleEvent and adds the pallet to the list
 * only once the send succeeds. Printing writes the listed pallets onto the sale before building
 * the note. Done publishes the current sale guid, which is null when no sale is loaded.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Client.Packing;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Packing;
using Yummy.Sales;
using Yummy.Types;
using ZensaRix.Printing;

namespace ZensaRix.Shed
{
    /// <summary>
    /// The shed's work on one sale: pallets are added to it as they are scanned, and its delivery
    /// note is printed. Done publishes the sale's guid when the work is left.
    /// </summary>
    public class SaleWorkViewModel : NavigationViewModelBase, IDisposable
    {
        private readonly IMessageStream messageStream;
        private readonly IPunnetTypeQuery punnetQuery;
        private readonly ICultivarQuery cultivarQuery;
        private readonly PalletLocalQuery palletQuery;
        private readonly FarmAppSettings farmApp;
        private readonly SaleNoteLocalGenerator saleNoteGenerator;
        private readonly Subject<Guid?> doneSubject = new Subject<Guid?>();
        private Sale? sale;
        private string message = "";

        /// <summary>
        /// Parameterless constructor: no sale and no commands.
        /// </summary>
        public SaleWorkViewModel()
        {
            Pallets = new ObservableCollection<Pallet>();
        }

        public SaleWorkViewModel(IMessageStream messageStream, IPunnetTypeQuery punnetQuery, ICultivarQuery cultivarQuery,
            PalletLocalQuery palletQuery, FarmAppSettings farmApp, SaleNoteLocalGenerator saleNoteGenerator)
        {
            this.messageStream = messageStream;
            this.punnetQuery = punnetQuery;
            this.cultivarQuery = cultivarQuery;
            this.palletQuery = palletQuery;
            this.farmApp = farmApp;
            this.saleNoteGenerator = saleNoteGenerator;
            Pallets = new ObservableCollection<Pallet>();
            // Printing is enabled once a sale is loaded, and raise refreshes this after Load,
            // Refresh and each added pallet.
            PrintNoteCommand = new DelegateCommand(ExecutePrintNote, () => sale != null);
            DoneCommand = new DelegateCommand(() => doneSubject.OnNext(SaleGuid));
        }

        public Guid? SaleGuid => sale?.SaleGuid;

        public string DisplayNumber => sale?.GrowerSaleId.ToString() ?? "";

        public ObservableCollection<Pallet> Pallets { get; }

        /// <summary>
        /// Total trays across every listed pallet. For example, one pallet with trays of 10 and 5
        /// and another with 20 give 35.
        /// </summary>
        public int TrayCount => Pallets.Sum(p => p.Trays.Sum(t => t.TrayCount));

        public string Message
        {
            get => message;
            private set { message = value; OnPropertyChanged(nameof(Message)); }
        }

        public IObservable<Guid?> Done => doneSubject.AsObservable();

        public DelegateCommand PrintNoteCommand { get; private set; }
        public DelegateCommand DoneCommand { get; private set; }

        public Task Load(Sale sale)
        {
            // Replaces the pallet list with the sale's own pallets. Nothing is fetched, so the
            // returned task is already complete.
            this.sale = sale;
            Pallets.Clear();
            foreach (var p in sale.Pallets)
                Pallets.Add(p);
            Message = "";
            raise();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reloads the sale being worked on, so pallets others added show.
        /// </summary>
        public async Task Refresh()
        {
            if (sale?.SaleGuid == null || palletQuery == null) return;
            // Reads pallets from 14 days before the sale date onward, so a sale dated 20 March
            // reads from 6 March. It then keeps those whose SaleId equals the sale's number.
            var pallets = await palletQuery.GetSinceAsync(sale.SaleDate.AddDays(-14));
            Pallets.Clear();
            foreach (var p in pallets.Where(p => p.SaleId == sale.GrowerSaleId))
                Pallets.Add(p);
            raise();
        }

        /// <summary>
        /// Adds a scanned pallet to the sale. A shipped pallet, or one already in a sale, is refused.
        /// </summary>
        public async Task TryToAddPallet(Pallet pallet)
        {
            if (sale?.SaleGuid == null) return;
            // A pallet already in the list is ignored without a message, so scanning it twice does
            // nothing.
            if (Pallets.Any(p => p.PalletGuid == pallet.PalletGuid)) return;
            if (pallet.DateShipped != null || pallet.SaleId != null)
            {
                // Shipped is reported ahead of the sale. For example, an unshipped pallet with
                // SaleId 17 gives "... is already in sale 17".
                Message = $"Pallet {pallet.DisplayNumber} is already {(pallet.DateShipped != null ? "shipped" : "in sale " + pallet.SaleId)}";
                return;
            }

            var added = new PalletAddedToSaleEvent(Guid.NewGuid(), pallet.PalletGuid, sale.SaleGuid.Value, sale.GrowerSaleId);
            // The list changes only after the event is accepted. A failed send leaves the pallet
            // out and shows the returned message.
            var result = await messageStream.SendAsync(added);
            if (!result.Success)
            {
                Message = "Something went wrong: " + result.Message;
                return;
            }
            Pallets.Add(pallet);
            Message = "";
            raise();
        }

        private async void ExecutePrintNote()
        {
            if (sale == null) return;
            var punnets = await punnetQuery.GetAllAsync();
            var cultivars = await cultivarQuery.GetAllAsync();
            // The current list is written onto the sale first, so the note reflects pallets added
            // or refreshed since Load.
            sale.ApplyPallets(Pallets);
            var display = SaleDisplayViewModel.FromSale(sale, punnets, cultivars);
            var result = await saleNoteGenerator.PrintAsync(display);
            Message = result.Success ? "" : "Printing failed: " + result.Message;
        }

        private void raise()
        {
            OnPropertyChanged(nameof(SaleGuid));
            OnPropertyChanged(nameof(DisplayNumber));
            OnPropertyChanged(nameof(TrayCount));
            // Null-conditional because the parameterless constructor creates no commands.
            PrintNoteCommand?.RaiseCanExecuteChanged();
        }

        public void Dispose()
        {
            // Completing the subject tells subscribers to Done that no more guids will come.
            doneSubject.OnCompleted();
            doneSubject.Dispose();
        }
    }
}
