/*
 * Lists all customers, sorted by name, in a ListCollectionView and shows the selected one in a
 * single reused CustomerEditViewModel. Changing the current item loads that customer into the
 * editor, or clears the editor and sets CurrentCustomer to null when nothing is selected. The
 * editor's save and delete requests are sent as messages through the message stream. After each
 * one, the status Message is shown for a second and the list is reloaded, and after a save the
 * saved customer is selected again. Dispose unhooks the selection handler and the editor
 * subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Prism.Commands;
using System.Threading.Tasks;
using Yummy.Types;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.List.Messages;
using Yummy.Sales;
using ZensaRix.Setup;

namespace ZensaRix.Sales
{
    public class CustomersViewModel : Yummy.Client.UI.NavigationViewModelBase, ISetupPage, IDisposable
    {
        private readonly IMessageStream mediator;
        private readonly ICustomerQuery customerQuery;
        private readonly ObservableCollection<Customer> customerList;
        /// <summary>
        /// Builds a view model from sample data only: three copies of the same test customer and an
        /// editor backed by SaleNullQuery, with no message stream, customer query or NewCommand.
        /// </summary>
        public CustomersViewModel()
        {
            currentCustomer = new CustomerEditViewModel(new Yummy.Client.Packing.SaleNullQuery());
            currentCustomer.Load(makeTestCustomer());
            CurrentCustomer = this.currentCustomer;

            Message = "Loading...";
            Title = "Customers";
            customerList = new ObservableCollection<Customer>();
            customerList.Add(makeTestCustomer());
            customerList.Add(makeTestCustomer());
            customerList.Add(makeTestCustomer());
            Customers = new ListCollectionView(this.customerList);
        }
        public CustomersViewModel(IMessageStream mediator, ICustomerQuery customerQuery, ISaleQuery saleQuery)
        {
            this.mediator = mediator;
            this.customerQuery = customerQuery;
            Title = "Customers";
            customerList = new ObservableCollection<Customer>();

            NewCommand = new DelegateCommand(ExecuteNew);

            this.Customers = new ListCollectionView(this.customerList);
            // Every selection change, including MoveCurrentTo(null), flows through
            // Customers_CurrentChanged into the single editor created below.
            this.Customers.CurrentChanged += Customers_CurrentChanged;

            currentCustomer = new CustomerEditViewModel(saleQuery);
            // Kept so that Dispose can end both subscriptions to the editor's save and delete
            // requests.
            subscriptions = new IDisposable[2];
            subscriptions[0] = currentCustomer.SaveChangesRequested.Subscribe(current_Saved);
            subscriptions[1] = currentCustomer.DeleteRequested.Subscribe(current_Deleted);
        }

        public string Message { get; set; }
        public CustomerEditViewModel CurrentCustomer { get; private set; }
        public ListCollectionView Customers { get; private set; }

        public DelegateCommand NewCommand { get; private set; }

        private void ExecuteNew()
        {
            // close current customer card.
            this.Customers.MoveCurrentTo(null);
            // A blank customer with no id, default sale type 1, active, zero discounts and both
            // BYM flags false; the null id lets the save handler find it again by name after
            // reloading.
            var newCustomer = new Customer(
                null,
                "",
                1,
                true,
                "",
                "",
                "",
                "",
                "",
                "",
                null,
                "",
                "",
                "",
                "",
                null,
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                0m,
                0m,
                null,
                false,
                false);
            currentCustomer.Load(newCustomer);
            CurrentCustomer = this.currentCustomer;
            // Puts the editor straight into edit mode; the explicit notification is needed because
            // the CurrentCustomer setter raises none.
            CurrentCustomer.EditCommand.Execute();
            this.OnPropertyChanged("CurrentCustomer");
        }

        public async Task LoadAsync()
        {
            this.Customers.MoveCurrentTo(null);
            await LoadLists();
        }

        /// <summary>
        /// With reload true, which is the default, the list is always refilled; with false it is
        /// refilled only when empty. Refilling clears the list and adds the customers in Name
        /// order.
        /// </summary>
        private async Task LoadLists(bool reload = true)
        {
            if (reload || customerList.Count == 0)
            {
                Message = "Loading customers...";
                OnPropertyChanged("Message");

                customerList.Clear();
                foreach (var customer in (await customerQuery.GetAllAsync()).OrderBy(a => a.Name))
                {
                    customerList.Add(customer);
                }
                Message = null;
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Loads the selected customer read-only by clearing IsBeingEdited; Load is not awaited, so
        /// its sale count arrives later. With no selection the editor is cleared and
        /// CurrentCustomer becomes null.
        /// </summary>
        private void Customers_CurrentChanged(object sender, EventArgs e)
        {
            var c = Customers.CurrentItem as Customer;
            if (c != null)
            {
                currentCustomer.Load(c);
                CurrentCustomer = currentCustomer;
                CurrentCustomer.IsBeingEdited = false;
            }
            else
            {
                currentCustomer.Clear();
                CurrentCustomer = null;
            }
            OnPropertyChanged("CurrentCustomer");
        }

        private async void current_Saved(SetupEditVMBase<Customer> editVm)
        {
            var cust = editVm.ToInstance();
            var m = new AddOrUpdateCustomerCommand(Guid.NewGuid(), cust);
            Message = "Saving...";
            OnPropertyChanged("Message");

            ResultMessage result;
            // A thrown exception is turned into a failed ResultMessage, so the user sees its text
            // in Message instead of losing it inside this async void handler.
            try
            {
                result = await mediator.SendAsync(m);
            }
            catch (Exception ex)
            {
                result = new ResultMessage(false, ex.Message);
            }
            // On failure nothing is reloaded, so the editor keeps the unsaved values.
            if (!result.Success)
            {
                Message = "Save failed: " + result.Message;
                OnPropertyChanged("Message");
                return;
            }

            Message = "Saved";
            OnPropertyChanged("Message");
            await Task.Delay(1000);
            Message = null;
            OnPropertyChanged("Message");

            await this.LoadAsync();
            // An existing customer is found again by its id. A new one has no id in cust, so the
            // first customer with the same name in the name-sorted list is taken. If none matches,
            // MoveCurrentTo(null) leaves nothing selected.
            var newCustomer = cust.CustomerId.HasValue ? this.customerList.FirstOrDefault(a => a.CustomerId == cust.CustomerId) : customerList.FirstOrDefault(a => (a.Name == cust.Name));
            this.Customers.MoveCurrentTo(newCustomer);
            OnPropertyChanged("CurrentCustomer");
        }

        private async void current_Deleted(SetupEditVMBase<Customer> editVM)
        {
            // Value throws if the customer has no id; the selection is then cleared, so the editor
            // is emptied before the delete is sent.
            int id = editVM.ToInstance().CustomerId.Value;
            this.Customers.MoveCurrentTo(null);
            var m = new DeleteCustomerCommand(Guid.NewGuid(), id);
            Message = "Deleting...";
            OnPropertyChanged("Message");
            await mediator.SendAsync(m);

            Message = "Deleted";
            OnPropertyChanged("Message");
            await Task.Delay(1000);
            Message = null;
            OnPropertyChanged("Message");

            await this.LoadAsync();
            OnPropertyChanged("CurrentCustomer");
        }
        private Customer makeTestCustomer()
        {
            return new Customer(
                1,
                "Sample Orchard",
                1,
                true,
                "1020120",
                "Sam",
                "","","","",null,
                "","","","",null,
                "","","",
                "","","",
                "",null,null,null,
                true,
                false);
        }
        private readonly System.IDisposable[] subscriptions;
        /// <summary>
        /// The isDisposed flag makes repeat calls do nothing; the editor is disposed only if it
        /// implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            if (this.Customers != null) this.Customers.CurrentChanged -= Customers_CurrentChanged;
            if (subscriptions != null) Array.ForEach(subscriptions, subs => subs?.Dispose());
            if (currentCustomer is System.IDisposable cust) cust.Dispose();
        }
        private bool isDisposed;
        /// <summary>
        /// The one editor reused for every selection; CurrentCustomer either points to it or is
        /// null.
        /// </summary>
        public CustomerEditViewModel currentCustomer;
    }
}
