/*
 * Holds the editable state of one customer card as change-notifying properties: Load copies a
 * Customer into them, ToInstance builds a new Customer back out of them, and RecoverFromBackup
 * restores them from the base class's backup. Load also fetches the customer's sale count through
 * the injected query. That count, together with the id, decides whether DeleteCommand is enabled,
 * while the name decides whether SaveCommand is enabled. Clear empties every field for the
 * no-selection state, and CopyAddressCommand copies the delivery address fields over the postal
 * ones. Setters that feed command availability or derived display properties raise those extra
 * notifications themselves, so dependent bindings stay current.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.List;
using Yummy.Sales;
using ZensaRix.Setup;

namespace ZensaRix.Sales
{
    public class CustomerEditViewModel : SetupEditVMBase<Yummy.List.Customer>
    {
        /// <summary>
        /// Source of the sale count read at the end of Load; the call is awaited, so its answer can
        /// arrive after another customer has already been loaded.
        /// </summary>
        private readonly ISaleQuery saleQuery;
        private int? customerId;
        private string customerName;
        /// <summary>
        /// Null until the count query for the current customer returns, and again after Clear;
        /// CanDelete treats null as not deletable.
        /// </summary>
        private int? saleCount;
        private int? defaultSaleTypeId;
        private bool isActive;
        private string vendorNumber;
        private string contactPerson;
        private string addrPostalLocation;
        private string addrPostalStreet;
        private string addrPostalSuburb;
        private string addrPostalState;
        private int? addrPostalPostcode;
        private string addrDeliveryLocation;
        private string addrDeliveryStreet;
        private string addrDeliverySuburb;
        private string addrDeliveryState;
        private int? addrDeliveryPostcode;
        private string phone;
        private string fax;
        private string mobile;
        private string email;
        private string emailCC;
        private string emailBCC;
        private string webAddress;
        private decimal? defaultDiscountPercent;
        private decimal? defaultDiscountPerTray;
        private int? tradingNameTemplate;
        private bool isBYM;
        private bool soldThroughBYM;

        /// <summary>
        /// The three flags are passed straight to the base class; CopyAddressCommand is built
        /// without a CanExecute check, so copying is always available.
        /// </summary>
        public CustomerEditViewModel(ISaleQuery saleQuery)
            : base(true, false, false)
        {
            this.saleQuery = saleQuery;
            CopyAddressCommand = new DelegateCommand(ExecuteCopyAddress);
        }

        /// <summary>
        /// Returns -1 when CustomerId is null, that is, for a customer not yet saved.
        /// </summary>
        public override int EntityIdDisplay
        {
            get { return CustomerId ?? -1; }
        }

        public override string EntityTitle
        {
            get { return CustomerName; }
        }

        /// <summary>
        /// Shows "[new]" instead of an empty id for an unsaved customer; the CustomerId setter
        /// raises the change for it.
        /// </summary>
        public string IdDisplay
        {
            get { return CustomerId == null ? "[new]" : CustomerId.ToString(); }
        }

        /// <summary>
        /// The Customer last passed to Load, or null after Clear; Load compares against it to tell
        /// whether its sale count still belongs to the shown customer.
        /// </summary>
        public Customer CustomerInfo { get; private set; }

        public int? CustomerId
        {
            get { return customerId; }
            // Besides its own name, raises the two display properties derived from the id and
            // re-queries DeleteCommand, because CanDelete reads the id.
            set
            {
                customerId = value;
                OnPropertyChanged("CustomerId");
                OnPropertyChanged("IdDisplay");
                OnPropertyChanged("EntityIdDisplay");
                DeleteCommand.RaiseCanExecuteChanged();
            }
        }

        public string CustomerName
        {
            get { return customerName; }
            // Raises EntityTitle, which returns the name, and re-queries SaveCommand, because
            // CanSaveChanges rejects a null, empty or whitespace-only name.
            set
            {
                customerName = value;
                OnPropertyChanged("CustomerName");
                OnPropertyChanged("EntityTitle");
                SaveCommand.RaiseCanExecuteChanged();
            }
        }


        public int? SaleCount
        {
            get { return saleCount; }
            // Private, so only Load and Clear change it; re-queries DeleteCommand because
            // CanDelete requires a count of exactly 0.
            private set
            {
                saleCount = value;
                OnPropertyChanged("SaleCount");
                DeleteCommand.RaiseCanExecuteChanged();
            }
        }

        public int? DefaultSaleTypeId
        {
            get { return defaultSaleTypeId; }
            set
            {
                defaultSaleTypeId = value;
                OnPropertyChanged("DefaultSaleTypeId");
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public string VendorNumber
        {
            get { return vendorNumber; }
            set
            {
                vendorNumber = value;
                OnPropertyChanged("VendorNumber");
            }
        }

        public string ContactPerson
        {
            get { return contactPerson; }
            set
            {
                contactPerson = value;
                OnPropertyChanged("ContactPerson");
            }
        }

        public string AddrPostalLocation
        {
            get { return addrPostalLocation; }
            set { addrPostalLocation = value; OnPropertyChanged("AddrPostalLocation"); }
        }

        public string AddrPostalStreet
        {
            get { return addrPostalStreet; }
            set { addrPostalStreet = value; OnPropertyChanged("AddrPostalStreet"); }
        }


        public string AddrPostalSuburb
        {
            get { return addrPostalSuburb; }
            set { addrPostalSuburb = value; OnPropertyChanged("AddrPostalSuburb"); }
        }

        public string AddrPostalState
        {
            get { return addrPostalState; }
            set { addrPostalState = value; OnPropertyChanged("AddrPostalState"); }
        }


        /// <summary>
        /// Postcodes are edited as int?; ToInstance casts them to decimal? for the Customer
        /// constructor.
        /// </summary>
        public int? AddrPostalPostcode
        {
            get { return addrPostalPostcode; }
            set { addrPostalPostcode = value; OnPropertyChanged("AddrPostalPostcode"); }
        }

        public string AddrDeliveryLocation
        {
            get { return addrDeliveryLocation; }
            set { addrDeliveryLocation = value; OnPropertyChanged("AddrDeliveryLocation"); }
        }


        public string AddrDeliveryStreet
        {
            get { return addrDeliveryStreet; }
            set { addrDeliveryStreet = value; OnPropertyChanged("AddrDeliveryStreet"); }
        }

        public string AddrDeliverySuburb
        {
            get { return addrDeliverySuburb; }
            set { addrDeliverySuburb = value; OnPropertyChanged("AddrDeliverySuburb"); }
        }

        public string AddrDeliveryState
        {
            get { return addrDeliveryState; }
            set { addrDeliveryState = value; OnPropertyChanged("AddrDeliveryState"); }
        }

        public int? AddrDeliveryPostcode
        {
            get { return addrDeliveryPostcode; }
            set { addrDeliveryPostcode = value; OnPropertyChanged("AddrDeliveryPostcode"); }
        }

        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                OnPropertyChanged("Phone");
            }
        }

        public string Fax
        {
            get { return fax; }
            set
            {
                fax = value;
                OnPropertyChanged("Fax");
            }
        }

        public string Mobile
        {
            get { return mobile; }
            set
            {
                mobile = value;
                OnPropertyChanged("Mobile");
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged("Email");
            }
        }
        
        public string EmailCC
        {
            get { return emailCC; }
            set
            {
                emailCC = value;
                OnPropertyChanged("EmailCC");
            }
        }

        public string EmailBCC
        {
            get { return emailBCC; }
            set
            {
                emailBCC = value;
                OnPropertyChanged("EmailBCC");
            }
        }

        public string WebAddress
        {
            get { return webAddress; }
            set
            {
                webAddress = value;
                OnPropertyChanged("WebAddress");
            }
        }

        public decimal? DefaultDiscountPercent
        {
            get { return defaultDiscountPercent; }
            set
            {
                defaultDiscountPercent = value;
                OnPropertyChanged("DefaultDiscountPercent");
            }
        }

        public decimal? DefaultDiscountPerTray
        {
            get { return defaultDiscountPerTray; }
            set
            {
                defaultDiscountPerTray = value;
                OnPropertyChanged("DefaultDiscountPerTray");
            }
        }

        public int? TradingNameTemplate
        {
            get { return tradingNameTemplate; }
            set
            {
                tradingNameTemplate = value;
                OnPropertyChanged("TradingNameTemplate");
            }
        }

        /// <summary>
        /// Non-nullable here; Load and RecoverFromBackup turn a missing value on the Customer into
        /// false.
        /// </summary>
        public bool IsBYM
        {
            get { return isBYM; }
            set
            {
                isBYM = value;
                OnPropertyChanged("IsBYM");
            }
        }

        public bool SoldThroughBYM
        {
            get { return soldThroughBYM; }
            set
            {
                soldThroughBYM = value;
                OnPropertyChanged("SoldThroughBYM");
            }
        }

        public DelegateCommand CopyAddressCommand { get; private set; }

        /// <summary>
        /// Deletion needs a saved id above 0 and a sale count known to be 0. For example, id 7 with
        /// SaleCount 3 is refused, and so is id 7 while the count is still null because the query
        /// has not answered.
        /// </summary>
        protected override bool CanDelete()
        {
            return CustomerId != null && CustomerId > 0 && SaleCount == 0;
        }

        /// <summary>
        /// Adds a required name on top of whatever the base class checks; a name of "  " fails,
        /// because text made only of whitespace counts as blank.
        /// </summary>
        protected override bool CanSaveChanges()
        {
            return base.CanSaveChanges() && !string.IsNullOrWhiteSpace(CustomerName);
        }

        /// <summary>
        /// Copies delivery over postal, never the other way; each assignment raises its own change
        /// notification, so the bound fields refresh one by one.
        /// </summary>
        private void ExecuteCopyAddress()
        {
        AddrPostalLocation = AddrDeliveryLocation;
        AddrPostalStreet = AddrDeliveryStreet;
        AddrPostalSuburb = AddrDeliverySuburb;
        AddrPostalState = AddrDeliveryState;
        AddrPostalPostcode = AddrDeliveryPostcode;
        }

        /// <summary>
        /// Copies every field of cust into the properties, then loads the sale count. Name and id
        /// are set first, and CustomerInfo records which customer this call belongs to. Nullable
        /// flags become false when they are missing.
        /// </summary>
        public async Task Load(Customer cust)
        {
            CustomerName = cust.Name; 
            CustomerId = cust.CustomerId;
            // Set before the await in the count lookup below, so the reference check after it
            // compares against this call's customer.
            CustomerInfo = cust;

            DefaultSaleTypeId = cust.DefaultSaleTypeId;
            IsActive = cust.IsActive ;
            VendorNumber = cust.VendorNumber;
            ContactPerson = cust.ContactPerson;
            AddrPostalLocation = cust.AddrPostalLocation;
            AddrPostalStreet = cust.AddrPostalStreet;
            AddrPostalSuburb =  cust.AddrPostalSuburb ;
            AddrPostalState =  cust.AddrPostalState ;
            // An explicit cast turns the Customer's postcode into the int? used for editing.
            AddrPostalPostcode = (int?)cust.AddrPostalPostcode;
            AddrDeliveryLocation = cust.AddrDeliveryLocation;
            AddrDeliveryStreet = cust.AddrDeliveryStreet;
            AddrDeliverySuburb =  cust.AddrDeliverySuburb ;
            AddrDeliveryState =  cust.AddrDeliveryState ;
            AddrDeliveryPostcode = (int?)cust.AddrDeliveryPostcode;
            Phone = cust.Phone;
            Fax = cust.Fax;
            Mobile = cust.Mobile;
            Email = cust.Email;
            EmailCC = cust.EmailCC;
            EmailBCC = cust.EmailBCC;
            WebAddress = cust.WebAddress;
            DefaultDiscountPercent = cust.DefaultDiscountPercent;
            DefaultDiscountPerTray = cust.DefaultDiscountPerTray;
            TradingNameTemplate = cust.TradingNameTemplate;
            IsBYM = cust.IsBYM.GetValueOrDefault();
            SoldThroughBYM = cust.SoldThroughBYM.GetValueOrDefault();

            // Cleared before the query so that DeleteCommand stays disabled while the count is
            // unknown.
            SaleCount = null;
            // A customer without an id queries with id 0 through GetValueOrDefault.
            var count = await saleQuery.GetCustomerSaleCountAsync(cust.CustomerId.GetValueOrDefault());
            // Another Load or a Clear may have run during the await. For example, Load(A) waits,
            // the user picks B, and Load(B) sets CustomerInfo to B, so A's late count is dropped
            // instead of being shown against B.
            if (ReferenceEquals(CustomerInfo, cust))
                SaleCount = count;
        }

        /// <summary>
        /// Resets every property to null or false for the no-selection state; CustomerInfo is
        /// nulled first, so a Load still waiting on its count will discard the result.
        /// </summary>
        public void Clear()
        {
            this.CustomerInfo = null;
            CustomerName = null;
            CustomerId = null;

            DefaultSaleTypeId = null;
            IsActive = false;
            VendorNumber = null;
            ContactPerson = null;
            AddrPostalLocation = null;
            AddrPostalStreet = null;
            AddrPostalSuburb = null;
            AddrPostalState = null;
            AddrPostalPostcode = null;
            AddrDeliveryLocation = null;
            AddrDeliveryStreet = null;
            AddrDeliverySuburb = null;
            AddrDeliveryState = null;
            AddrDeliveryPostcode = null;
            Phone = null;
            Fax = null;
            Mobile = null;
            Email = null;
            EmailCC = null;
            EmailBCC = null;
            WebAddress = null;
            DefaultDiscountPercent = null;
            DefaultDiscountPerTray = null;
            TradingNameTemplate = null;
            IsBYM = false;
            SoldThroughBYM = false;
            SaleCount = null;
        }

        /// <summary>
        /// Builds a new Customer from the current property values in the constructor's positional
        /// order. A parameter added or moved there must be matched here, and in Load, Clear and
        /// RecoverFromBackup, since each of them copies the fields by hand.
        /// </summary>
        public override Customer ToInstance()
        {
            return new Customer(
                CustomerId,
                CustomerName,
                DefaultSaleTypeId,
                IsActive,
                VendorNumber,
                ContactPerson,
                AddrPostalLocation,
                AddrPostalStreet,
                AddrPostalSuburb,
                AddrPostalState,
                AddrPostalPostcode != null ? (decimal?) AddrPostalPostcode : null,
                AddrDeliveryLocation,
                AddrDeliveryStreet,
                AddrDeliverySuburb,
                AddrDeliveryState,
                AddrDeliveryPostcode != null ? (decimal?)AddrDeliveryPostcode : null,
                Phone,
                Fax,
                Mobile,
                Email,
                EmailCC,
                EmailBCC,
                WebAddress,
                DefaultDiscountPercent,
                DefaultDiscountPerTray,
                TradingNameTemplate,
                IsBYM,
                SoldThroughBYM
                );
        }

        /// <summary>
        /// Restores the editable fields from the backup the base class returns. CustomerId,
        /// CustomerInfo and SaleCount are not touched, so the id, the delete state and the card's
        /// identity stay as they were.
        /// </summary>
        public override void RecoverFromBackup()
        {
            var cust = this.GetBackup();
            CustomerName = cust.Name;
            DefaultSaleTypeId = cust.DefaultSaleTypeId;
            IsActive = cust.IsActive;
            VendorNumber = cust.VendorNumber;
            ContactPerson = cust.ContactPerson;
            AddrPostalLocation = cust.AddrPostalLocation;
            AddrPostalStreet = cust.AddrPostalStreet;
            AddrPostalSuburb =  cust.AddrPostalSuburb ;
            AddrPostalState =  cust.AddrPostalState ;
            AddrPostalPostcode =  (int?)cust.AddrPostalPostcode ;
            AddrDeliveryLocation = cust.AddrDeliveryLocation;
            AddrDeliveryStreet = cust.AddrDeliveryStreet;
            AddrDeliverySuburb =  cust.AddrDeliverySuburb ;
            AddrDeliveryState =  cust.AddrDeliveryState ;
            AddrDeliveryPostcode =  (int?)cust.AddrDeliveryPostcode ;
            Phone = cust.Phone;
            Fax = cust.Fax;
            Mobile = cust.Mobile;
            Email = cust.Email;
            EmailCC = cust.EmailCC;
            EmailBCC = cust.EmailBCC;
            WebAddress = cust.WebAddress;
            DefaultDiscountPercent = cust.DefaultDiscountPercent;
            DefaultDiscountPerTray = cust.DefaultDiscountPerTray;
            TradingNameTemplate = cust.TradingNameTemplate;
            IsBYM = cust.IsBYM.GetValueOrDefault();
            SoldThroughBYM = cust.SoldThroughBYM.GetValueOrDefault();
        }

    }

}
