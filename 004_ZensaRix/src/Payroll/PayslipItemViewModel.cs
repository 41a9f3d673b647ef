/*
 * Wraps one PayslipItem for editing and converts it back with ToPayslipItem. The constructor
 * copies the item's values into fields, builds three ListCollectionViews (item type, activity,
 * location), selects the entries whose IDs match the item, and only then subscribes to their
 * selection changes. Edits to Description, Quantity and Rate, an Amount edit on an item with
 * neither Quantity nor Rate, and selection changes all push this instance through a Subject
 * exposed as PayslipItemChanged. CheckAmount derives Amount from Quantity times Rate, and the
 * ICost members report the selected type ID and Amount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using Yummy.Payroll;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Payroll
{
    public class PayslipItemViewModel : BindableBase, ICost
    {
        /// <summary>
        /// Every notifying change sends this same instance, so subscribers re-read whatever state
        /// they need rather than receiving a delta.
        /// </summary>
        readonly Subject<PayslipItemViewModel> dataChangedSubject = new Subject<PayslipItemViewModel>();

    #region Entry
        private bool autoCalculated;
        private bool amountFixed;
        private bool notSure;
        private int payslipId;
        private readonly int payslipItemId;
        private string description;
        private decimal? quantity;
        private decimal? rate;
        private decimal amount;
        private decimal? hoursWorked;
        private DateTime? workDate;
        private int? sessionId;

        public PayslipItemViewModel(PayslipItem item, IEnumerable<PayslipItemType> types, IEnumerable<TimesheetActivity> timesheetActivities, IEnumerable<Yummy.List.Location> locations)
        {
            // Remember ID.
            payslipItemId = item.PayslipItemId;
            // Remember PayslipId.
            payslipId = item.PayslipId;
            // Start loading up the data.
            description = item.Description;
            // Values go straight into fields, not through the setters, so construction raises no
            // PropertyChanged and emits nothing on the subject.
            quantity = item.Quantity;
            rate = item.Rate;
            amount = item.Amount;
            hoursWorked = item.HoursWorked;
            workDate = item.WorkDate;
            sessionId = item.SessionId;

            // Build the type combo box.
            payslipItemTypesList = new ObservableCollection<PayslipItemType>(types);
            PayslipItemTypesList = new ListCollectionView(payslipItemTypesList);
            // SingleOrDefault throws if two types share an ID; if none matches,
            // MoveCurrentTo(null) leaves no current item, so ItemType is null and ToPayslipItem
            // returns null.
            PayslipItemType itype = payslipItemTypesList.SingleOrDefault(a =>
            {
                return a.Id == item.PayslipItemTypeId;
            });
            PayslipItemTypesList.MoveCurrentTo(itype);
            // The handler is attached after the initial selection, so loading an item does not run
            // the auto-calculation branch or overwrite its description.
            PayslipItemTypesList.CurrentChanged += PayslipItemTypesList_CurrentChanged;

            activityList = new ObservableCollection<TimesheetActivity>(timesheetActivities);
            // A placeholder with ID -1 and name "-" goes at index 0; an item whose ActivityId is
            // null maps through GetValueOrDefault(-1) to this entry, and ToPayslipItem turns -1
            // back into null.
            activityList.Insert(0, new TimesheetActivity(-1, null, "-", -1, null, null, true, false, null, false, null));

            ActivityList = new ListCollectionView(activityList);
            TimesheetActivity a = activityList.SingleOrDefault(a => { return a.Id == item.ActivityId.GetValueOrDefault(-1); });
            ActivityList.MoveCurrentTo(a);
            ActivityList.CurrentChanged += ActivityList_CurrentChanged;

            locationList = new
            ObservableCollection<Yummy.List.Location>(locations);
            // Same -1 placeholder scheme as the activity list, so "no location" is a selectable
            // entry.
            locationList.Insert(0, new Yummy.List.Location(-1, "-", null, null, null, null, null, false));

            LocationList = new ListCollectionView(locationList);
            Yummy.List.Location? l = locationList.SingleOrDefault(a => { return a.Id == item.LocationId.GetValueOrDefault(-1); });
            LocationList.MoveCurrentTo(l);
            LocationList.CurrentChanged += LocationList_CurrentChanged;

            // When both Quantity and Rate are present, the loaded Amount is replaced by their
            // rounded product; for example 7.5 × 33.333 = 249.9975 becomes 250.00.
            CheckAmount();
        }
    
    #endregion Entry

    #region Properties

         /// <summary>
         /// Set true by the type-change handler for the super and PAYG tax types, false for all
         /// others.
         /// </summary>
         public bool AutoCalculated
        {
            get { return autoCalculated; }
            set
            {
                autoCalculated = value;
                OnPropertyChanged("AutoCalculated");
            }
        }
        public bool AmountFixed
        {
            get { return amountFixed; }
            set
            {
                amountFixed = value;
                OnPropertyChanged("AmountFixed");
            }
        }
        public bool NotSure
        {
            get { return notSure; }
            set
            {
                notSure = value;
                OnPropertyChanged("NotSure");
            }
        }

        /// <summary>
        /// The payslip ID.
        /// </summary>
        public int PayslipId
        {
            get { return payslipId; }
            private set
            {
                payslipId = value;
                OnPropertyChanged("PayslipId");
                dataChangedSubject.OnNext(this);
            }
        }

        /// <summary>
        /// The payslip item ID - read-only.
        /// </summary>
        public int PayslipItemId
        {
            get { return payslipItemId; }
        }

        /// <summary>
        /// The selected payslip item type.
        /// </summary>
        public PayslipItemType? ItemType
        {
            // Reads the current selection each time, so it is null whenever the type view has no
            // current item.
            get { return (PayslipItemTypesList.CurrentItem as PayslipItemType); }
        }

        /// <summary>
        /// The description.
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
                dataChangedSubject.OnNext(this);
            }
        }

        /// <summary>
        /// The quantity of the payslip item.
        /// </summary>
        public decimal? Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                // CheckAmount runs before the notifications, so Amount is already recomputed when
                // Quantity subscribers and the subject observers react.
                CheckAmount();

                OnPropertyChanged("Quantity");
                dataChangedSubject.OnNext(this);
            }
        }

        /// <summary>
        /// The rate of the payslip item.
        /// </summary>
        public decimal? Rate
        {
            get { return rate; }
            set
            {
                rate = value;
                CheckAmount();

                OnPropertyChanged("Rate");
                dataChangedSubject.OnNext(this);
            }
        }

        /// <summary>
        /// The total amount, calculated as Quantity * Rate
        /// </summary>
        public decimal Amount
        {
            get
            {
                return amount;
            }
            set
            {
                // PAYG tax amounts are kept negative: a value of 120 is stored as -120, while a
                // value already negative is stored unchanged. CheckAmount writes the field
                // directly, so this flip does not apply to a computed product.
                if ((ItemType?.Id == (int)Yummy.Enums.PayslipItemType.PaygTax) && (value > 0))
                    amount = -value;
                else amount = value;
                OnPropertyChanged("Amount");

                // Only feed back through if we're a pre-cost item.
                if (Rate == null && Quantity == null)
                {
                    dataChangedSubject.OnNext(this);
                }
            }
        }

        /// <summary>
        /// The hours worked.
        /// </summary>
        public decimal? HoursWorked
        {
            // HoursWorked, WorkDate and SessionId are copied from the source item and passed
            // through ToPayslipItem unchanged.
            get { return hoursWorked; }
        }

        /// <summary>
        /// The work date.
        /// </summary>
        public DateTime? WorkDate
        {
            get { return workDate; }
        }

        /// <summary>
        /// The source session (if any).
        /// </summary>
        public int? SessionId
        {
            get { return sessionId; }
        }

        /// <summary>
        /// Backing collections for the public views; the placeholder entries live only here, not in
        /// the caller's sequences.
        /// </summary>
        private ObservableCollection<PayslipItemType> payslipItemTypesList { get; set; }
        private ObservableCollection<TimesheetActivity> activityList { get; set; }
        private ObservableCollection<Yummy.List.Location> locationList { get; set; }

        /// <summary>
        /// The payslip item type collection view.
        /// </summary>
        public ListCollectionView PayslipItemTypesList { get; private set; }

        public ListCollectionView ActivityList { get; private set; }

        public ListCollectionView LocationList { get; private set; }

        private void ActivityList_CurrentChanged(object? sender, EventArgs e)
        {
            dataChangedSubject.OnNext(this);
        }

        private void LocationList_CurrentChanged(object? sender, EventArgs e)
        {
            dataChangedSubject.OnNext(this);
        }

        private void PayslipItemTypesList_CurrentChanged(object? sender, EventArgs e)
        {
            PayslipItemType? type = PayslipItemTypesList.CurrentItem as PayslipItemType;

            // Emits before the adjustments below, which emit again through the Description setter
            // and the activity and location handlers, so one type change can reach subscribers
            // several times.
            dataChangedSubject.OnNext(this);

            if (
                (type != null)
                &&
                (((Yummy.Enums.PayslipItemType)type.Id == Yummy.Enums.PayslipItemType.SuperNow) || ((Yummy.Enums.PayslipItemType)type.Id == Yummy.Enums.PayslipItemType.SuperYearEnd) ||
((Yummy.Enums.PayslipItemType)type.Id == Yummy.Enums.PayslipItemType.PaygTax)))
            {
                // Super and PAYG tax items clear activity and location; with no current item,
                // ToPayslipItem sends null for both IDs.
                AutoCalculated = true;
                ActivityList.MoveCurrentTo(null);
                LocationList.MoveCurrentTo(null);

                if ((Yummy.Enums.PayslipItemType)type.Id == Yummy.Enums.PayslipItemType.SuperNow || (Yummy.Enums.PayslipItemType)type.Id == Yummy.Enums.PayslipItemType.SuperYearEnd)
                {
                    Description = "Super Guarantee";
                }
                if ((Yummy.Enums.PayslipItemType)type.Id == Yummy.Enums.PayslipItemType.PaygTax)
                {
                    Description = "PAYG Tax";
                }
            }
            else
            {
                // Other types only clear the flag; description, activity and location are left as
                // they were.
                AutoCalculated = false;
            }
        }

        public IObservable<PayslipItemViewModel> PayslipItemChanged
        {
            // AsObservable hides the Subject so subscribers cannot push values into it.
            get { return dataChangedSubject.AsObservable(); }
        }
    #endregion Properties
    #region Methods

        /// <summary>
        /// Returns null when no type is selected; a placeholder or empty activity or location
        /// selection becomes a null ID.
        /// </summary>
        public PayslipItem? ToPayslipItem()
        {
            TimesheetActivity? selectedActivity = ActivityList.CurrentItem as TimesheetActivity;
            int? activityId = (selectedActivity is not null) && (selectedActivity.Id != -1) ? selectedActivity.Id : null;
            Yummy.List.Location? selectedLocation = LocationList.CurrentItem as Yummy.List.Location;
            int? locationId = (selectedLocation is not null) && (selectedLocation.Id != -1) ? selectedLocation.Id : null;
            
            PayslipItemType? type = PayslipItemTypesList.CurrentItem as PayslipItemType;
            if (type is null)
            {
                return null;
            }
            return new PayslipItem(PayslipItemId, PayslipId, type.Id, activityId, Description, Quantity, Rate, Amount, locationId, hoursWorked, workDate, sessionId);
        }
        /// <summary>
        /// Changes the rate without CheckAmount or a subject emission, so Amount and AmountFixed
        /// stay as they were and only the Rate binding refreshes.
        /// </summary>
        public void SetRate(decimal? rate)
        {
            this.rate = rate;
            OnPropertyChanged("Rate");
        }

        /// <summary>
        /// Three cases: both values set recomputes Amount and fixes it; Rate alone marks it fixed
        /// but keeps the current Amount; Quantity alone or neither leaves Amount editable.
        /// </summary>
        private void CheckAmount()
        {
            if (Quantity.HasValue && Rate.HasValue)
            {
                amount = Math.Round(Quantity.Value * Rate.Value, 2, MidpointRounding.AwayFromZero);
                OnPropertyChanged("Amount");
                AmountFixed = true;
            }
            else if (Rate.HasValue)
            {
                AmountFixed = true;
            }
            else
            {
                AmountFixed = false;
            }
        }
        #endregion Methods

        #region Functions
        static public PayslipItemViewModel CreateNew(int payslipId, IEnumerable<PayslipItemType> types, IEnumerable<TimesheetActivity> timesheetActivities, IEnumerable<Yummy.List.Location> locations)
        {
            // A new item has ID -1, type ID 0 and amount 0; unless some type has ID 0, no type is
            // selected and ToPayslipItem returns null until one is chosen.
            return new PayslipItemViewModel(new PayslipItem(-1, payslipId, 0, null, null, null, null, 0, null, null, null, null), types, timesheetActivities, locations);
        }
        #endregion Functions

        int ICost.CostTypeId
        {
            get
            {
                // Falls back to 0 when no type is selected.
                return ItemType?.Id ?? 0;
            }
        }

        decimal ICost.Cost
        {
            get
            {
                // Uses the stored Amount, so PAYG tax entered as a positive value through the
                // setter is reported as a negative cost.
                return Amount;
            }
        }
    }
}
