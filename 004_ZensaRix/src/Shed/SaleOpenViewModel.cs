/*
 * Drives a form for opening a new sale. It offers active customers split into direct and delivery
 * lists, a sale type, dates, purchase order and comment, and turns the choices into a create-sale
 * command. StartANewSale resets the form through Clear and then loads the customer lists. Saving
 * sends the command on the message stream, looks up the new sale's id by the same Guid and
 * publishes it on Opened, while cancelling publishes false on Done. The isSaving flag and the
 * customer selection together decide whether saving is enabled.
 */
using Prism.Commands;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using System.Collections.ObjectModel;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.App;
using Yummy.Types;
using Yummy.Sales;

namespace ZensaRix.Shed
{
    public class SaleOpenViewModel : NavigationViewModelBase, IDisposable
    {
        private readonly Subject<SaleOpenedEvent> openedSubject = new();
        private readonly Subject<bool> doneSubject = new();
        private readonly ICustomerQuery customerQuery;
        private readonly ISaleQuery saleQuery;
        private readonly ObservableCollection<Customer> customerList;
        private readonly ObservableCollection<Customer> deliveryCustomerList;
        private readonly ObservableCollection<string> saleTypeList;
        /// <summary>
        /// Set from the current selections inside ExecuteSaveSale, just before SalePrimeInfo is
        /// built.
        /// </summary>
        private int? customerId;
        private int? deliveryCustomerId;
        private string saleType;
        private DateTime saleDate;
        private DateTime deliveryDate;
        private readonly FarmAppSettings app;
        private readonly IMessageStream messageStream;

        private bool isDisposed;
        /// <summary>
        /// True while the create command and the id lookup are running; CanSaveSale reads it to
        /// keep the save command disabled so the same form is not sent twice.
        /// </summary>
        private bool isSaving;
        private string message;
        /// <summary>
        /// Sets only the dates and the message; the queries, lists, views and commands stay null,
        /// which is why Dispose checks Customers before unhooking.
        /// </summary>
        public SaleOpenViewModel()
        {
            SaleDate = DateTime.Today;
            DeliveryDate = DateTime.Today;
            Message = "Hey there...";
        }

        public SaleOpenViewModel(ICustomerQuery customerQuery, FarmAppSettings app, IMessageStream messageStream, ISaleQuery saleQuery)
        {
            this.customerQuery = customerQuery;
            this.app = app;
            this.messageStream = messageStream;
            this.saleQuery = saleQuery;
            customerList = new ObservableCollection<Customer>();
            deliveryCustomerList = new ObservableCollection<Customer>();
            // Item order matters: Clear selects the first entry, so a new sale starts as
            // Consignment.
            saleTypeList = new ObservableCollection<string> { "Consignment", "Invoice" };
            Customers = new ListCollectionView(customerList);
            // CanSaveSale depends on the current customer, so each selection change must requery
            // the save command.
            Customers.CurrentChanged += Customers_CurrentChanged;
            DeliveryCustomers = new ListCollectionView(deliveryCustomerList);
            SaleTypes = new ListCollectionView(saleTypeList);
            DeliverTodayCommand = new DelegateCommand(ExecuteDeliverToday);
            DeliverTomorrowCommand = new DelegateCommand(ExecuteDeliverTomorrow);
            CancelSaleCommand = new DelegateCommand(ExecuteCancelSale);
            SaveSaleCommand = new DelegateCommand(ExecuteSaveSale, CanSaveSale);
            ClearDeliverToCommand = new DelegateCommand(ExecuteClearDeliverTo);
            SetSaleTypeCommand = new DelegateCommand<string>(ExecuteSetSaleType);
        }
        public DateTime SaleDate
        {
            get 
            { 
                return saleDate; 
            }
            set 
            { 
                saleDate = value;
                OnPropertyChanged(nameof(SaleDate));
            }
        }
        /// <summary>
        /// Creator, PurchaseOrder and Comment raise no change notice on set; raise() announces them
        /// after Clear resets them.
        /// </summary>
        public string Creator
        {
            get; set;
        }
        public DateTime DeliveryDate
        {
            get
            {
                return deliveryDate;
            }
            set
            {
                deliveryDate = value;
                OnPropertyChanged(nameof(DeliveryDate));
            }
        }
        public ListCollectionView SaleTypes
        {
            get; private set;
        }
        public ListCollectionView Customers
        {
            get; private set;
        }
        public ListCollectionView DeliveryCustomers
        {
            get; private set;
        }
        public string PurchaseOrder
        {
            get;set;
        }
        public string Comment
        {
            get;set;
        }
        public string Message
        {
            get { 
                return message; 
            }
            set 
            { 
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        /// <summary>
        /// AsObservable hides the subjects, so subscribers can listen but cannot push events.
        /// </summary>
        public IObservable<SaleOpenedEvent> Opened => openedSubject.AsObservable();
        public IObservable<bool> Done => doneSubject.AsObservable();
        private void Customers_CurrentChanged(object? sender, EventArgs e)
        {
            SaveSaleCommand.RaiseCanExecuteChanged();
        }
        public DelegateCommand DeliverTodayCommand { get; private set; }
        public DelegateCommand DeliverTomorrowCommand { get; private set; }
        public DelegateCommand SaveSaleCommand { get; private set; }
        public DelegateCommand CancelSaleCommand { get; private set; }
        public DelegateCommand ClearDeliverToCommand { get; private set; }
        public DelegateCommand<string> SetSaleTypeCommand { get; private set; }
        private void ExecuteDeliverToday()
        {
            // DateTime.Today has Local kind; rebuilding it from its ticks keeps midnight today but
            // marks the kind Unspecified, as Clear does for both dates.
            DeliveryDate = new DateTime(DateTime.Today.Ticks, DateTimeKind.Unspecified);
        }
        private void ExecuteDeliverTomorrow()
        {
            DateTime tomorrow = DateTime.Today;
            tomorrow = new DateTime(tomorrow.Ticks, DateTimeKind.Unspecified);
            DeliveryDate = tomorrow.AddDays(1);
        }
        private void ExecuteClearDeliverTo()
        {
            // With no current delivery customer, a save records a null delivery customer id.
            DeliveryCustomers.MoveCurrentTo(null);
        }
        private async void ExecuteSaveSale()
        {
            Message = "Creating sale...";

            Guid newSaleGuid = Guid.NewGuid();

            // Each early exit shows its message for four seconds and then blanks it, leaving
            // isSaving untouched because nothing was sent.
            if (Customers.CurrentItem is not Customer cust)
            {
                Message = "Select a customer";
                await Task.Delay(4000);
                Message = "";
                return;
            }
            customerId = cust.CustomerId;
            saleType = SaleTypes.CurrentItem as string;
            // "Invoice" maps to 1, and every other value, including a null selection, maps to 2;
            // index 1 is turned away below, so only the non-invoice type is ever sent.
            int saleTypeIndex = saleType == "Invoice" ? 1 : 2;
            if (saleTypeIndex == 1)
            {
                Message = "Sorry, can't do invoices right now, please wait for the next version";
                await Task.Delay(4000);
                Message = "";
                return;
            }
            if (DeliveryCustomers.CurrentItem is not Customer deliveryCust)
            {
                deliveryCustomerId = null;
            }
            else
            {
                deliveryCustomerId = deliveryCust.CustomerId;
            }
            // The info starts with -1 as its sale id; once the create succeeds, the id found by
            // newSaleGuid is written in through SetSaleId.
            int newSaleId = -1;

            SalePrimeInfo info = new SalePrimeInfo(newSaleId, newSaleGuid, saleTypeIndex, Creator, customerId.Value,
                deliveryCustomerId, PurchaseOrder, SaleDate.Date, Comment, DeliveryDate.Date);

            CreateSaleCommand createSaleCommand = new CreateSaleCommand(newSaleGuid, info);

            // Saving is disabled before the await so a second click cannot send another create
            // command for the same form; both failure paths below re-enable it.
            isSaving = true;
            SaveSaleCommand.RaiseCanExecuteChanged();

            
            ResultMessage result = await messageStream.SendAsync(createSaleCommand);

            if (!result.Success)
            {
                isSaving = false;
                SaveSaleCommand.RaiseCanExecuteChanged();
                Message = "Something went wrong: " + result.Message;
                await Task.Delay(4000);
                Message = "";
                return;
            }

            Message = "Creating sale....";

            // The lookup uses the same Guid the command carried, which ties the fetched id to this
            // sale.
            ResultMessage<int> saleIdResult = await saleQuery.GetSaleIdAsync(newSaleGuid);
            isSaving = false;
            SaveSaleCommand.RaiseCanExecuteChanged();
            if (saleIdResult.Success)
            {
                info.SetSaleId(saleIdResult.Result);

                // The event gets its own fresh Guid, separate from the sale's Guid held inside
                // info.
                SaleOpenedEvent openedEvent = new(Guid.NewGuid(), info);
                openedSubject.OnNext(openedEvent);
                Message = "";
            }
            else
            {
                Message = "Something went wrong: " + saleIdResult.Message;
            }
        }
        private bool CanSaveSale()
        {
            return !isSaving && Customers.CurrentItem != null;
        }
        private void ExecuteCancelSale()
        {
            doneSubject.OnNext(false);
        }
        private void ExecuteSetSaleType(string stype)
        {
            // Lets a view pick the type by its text; this selection is what ExecuteSaveSale reads
            // as saleType.
            SaleTypes.MoveCurrentTo(stype);
        }
        public async Task StartANewSale()
        {
            Clear();
            await LoadLists(true);
        }

        /// <summary>
        /// With reload true the lists are always cleared and refetched; with false they are filled
        /// only while the customer list is empty.
        /// </summary>
        private async Task LoadLists(bool reload = false)
        {
            if (reload || customerList.Count == 0)
            {
                customerList.Clear();
                deliveryCustomerList.Clear();
                IEnumerable<Customer> allCustomers = await customerQuery.GetAllAsync();
                // Active customers are sorted by name. A null or false SoldThroughBYM puts a
                // customer in Customers and true puts it in DeliveryCustomers, while inactive
                // customers appear in neither list.
                allCustomers.OrderBy(a => a.Name).Where(a => a.IsActive && (a.SoldThroughBYM == null || a.SoldThroughBYM == false)).ToList().ForEach(a => customerList.Add(a));
                allCustomers.OrderBy(a => a.Name).Where(a => a.IsActive && (a.SoldThroughBYM == true)).ToList().ForEach(a => deliveryCustomerList.Add(a));
            }
        }

        public void Clear()
        {
            Creator = app.FarmUser.DisplayName;
            SaleDate = new DateTime(DateTime.Today.Ticks, DateTimeKind.Unspecified);
            DeliveryDate = new DateTime(DateTime.Today.Ticks, DateTimeKind.Unspecified);
            PurchaseOrder = "";
            Comment = "";
            // Clearing the customer selection fires CurrentChanged, which disables saving until a
            // customer is picked.
            Customers.MoveCurrentTo(null);
            SaleTypes.MoveCurrentToFirst();
            raise();
        }
        /// <summary>
        /// Re-announces every form field and requeries the save command so bound controls show the
        /// reset values.
        /// </summary>
        private void raise()
        {
            OnPropertyChanged(nameof(Creator));
            OnPropertyChanged(nameof(SaleDate));
            OnPropertyChanged(nameof(DeliveryDate));
            OnPropertyChanged(nameof(PurchaseOrder));
            OnPropertyChanged(nameof(Comment));
            SaveSaleCommand.RaiseCanExecuteChanged();
        }
        public void Dispose()
        {
            // Repeated calls return here, so the subjects are completed and disposed only once.
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            if (Customers is not null)
            {
                Customers.CurrentChanged -= Customers_CurrentChanged;
            }
            // Each subject is completed before it is disposed so subscribers see the end of the
            // stream; a disposed subject can no longer signal.
            openedSubject.OnCompleted();
            openedSubject.Dispose();
            doneSubject.OnCompleted();
            doneSubject.Dispose();
        }
    }
}
