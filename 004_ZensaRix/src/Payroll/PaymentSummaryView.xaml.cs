/*
 * Shows the payment summaries for one paid contractor and one financial year, writes report files
 * for them, asks for them to be emailed, and shows progress text in a rich-text log. The view
 * model loads the paid contractors and a year-wide count when the year changes. It then reloads
 * the summary list whenever the year or the selected contractor changes, and a version counter
 * lets only the newest load fill the list. Commands and loaders push text through a Reactive
 * subject; the view subscribes while loaded and colours each line by its "error" or "success"
 * prefix. The isWorking and isLoading flags gate the commands, and raise() must follow each change
 * so the buttons query CanExecute again.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Yummy.Client;
using Yummy.Client.UI;
using Yummy.Payroll;
using Yummy.Types;

namespace ZensaRix.Payroll
{
    /// <summary>
    /// Interaction logic for PaymentSummaryView.xaml
    /// </summary>
    public partial class PaymentSummaryView : UserControl
    {
        public PaymentSummaryView()
        {
            InitializeComponent();

            Loaded += PaymentSummaryView_Loaded;
            Unloaded += PaymentSummaryView_Unloaded;
        }

        /// <summary>
        /// Holds the live subscription to the view model's message stream; it is null before the
        /// first Loaded and after Unloaded.
        /// </summary>
        private IDisposable messageSubscription;

        private void PaymentSummaryView_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription is replaced on each Loaded event and released when the view
            // unloads, so every message is appended once.
            messageSubscription?.Dispose();
            // The DataContext must already be a PaymentSummaryViewModel here; otherwise VM is null
            // and this line throws.
            messageSubscription = VM.MessageReceived.Subscribe(newMessage);
        }

        private void PaymentSummaryView_Unloaded(object sender, RoutedEventArgs e)
        {
            messageSubscription?.Dispose();
            messageSubscription = null;
        }

        /// <summary>
        /// Appends one bold paragraph per message and scrolls to it. The case-sensitive prefix test
        /// matches the text added by logError and logSuccess, so "error: Problem loading: x" turns
        /// light pink and plain text stays white.
        /// </summary>
        private void newMessage(string msg)
        {
            var color = System.Windows.Media.Colors.White;

            if (msg.StartsWith("error"))
            {
                color = System.Windows.Media.Colors.LightPink;
            }
            else if (msg.StartsWith("success")) 
            {
                color = System.Windows.Media.Colors.LightGreen;
            }

            var doc = this.MessageLogBox.Document;
            var newRun    = new Paragraph() { FontWeight = System.Windows.FontWeights.Bold};
            var run       = new Run(msg );
            newRun.Inlines.Add(run);
            newRun.Foreground = new System.Windows.Media.SolidColorBrush(color);
            doc.Blocks.Add(newRun);

            MessageLogBox.ScrollToEnd();
        }

        /// <summary>
        /// Read from DataContext on each access, so it follows a DataContext change; it is null
        /// when the context is another type.
        /// </summary>
        public PaymentSummaryViewModel VM => DataContext as PaymentSummaryViewModel;

    }
    /// <summary>
    /// View model behind PaymentSummaryView; through ILoadByDate a host drives it with a date via
    /// RunQuery(DateTime).
    /// </summary>
    public class PaymentSummaryViewModel: NavigationViewModelBase, ILoadByDate
    {
        public const string DeveloperEmail = "developer@farm.example";
        /// <summary>
        /// Chooses the recipient in ExecuteEmail and is copied into IsTestMode; it is set only by
        /// this initializer.
        /// </summary>
        public readonly bool isTestingMode = false;       
        /// <summary>
        /// Fills fixed sample values and leaves the services, commands and collections null;
        /// isLoading stays true, so the FinancialYear setter ignores input.
        /// </summary>
        public PaymentSummaryViewModel()
        {
            IsTestMode = isTestingMode;

            isLoading = true;
            isWorking = true; 
            financialYear = new YummyYear(DateTime.Now.Year);
            sFinancialYear = financialYear.ToString();
            TotalCount = 339;
            GrandTotalCount = 782;
            Title = "Payment Summaries";
        }
        /// <summary>
        /// Wires the services, the empty collections and the commands; nothing is loaded until
        /// RunQuery(DateTime) or a FinancialYear change calls loadYear.
        /// </summary>
        public PaymentSummaryViewModel(Yummy.Payroll.IPaygQueries paygQuery,
                              Yummy.Contractors.IContractorQuery contractorQuery,
                              Yummy.Types.IMessageStream mediator,
                              Yummy.Logging.ILoggerFacade logger,
                              Yummy.App.FarmAppSettings appSettings)
        {
            IsTestMode = isTestingMode;

            this.paygQuery = paygQuery;
            this.contractorQuery = contractorQuery;
            this.mediator = mediator;
            this.logger = logger;
            this.appSettings = appSettings;
            Title = "Payment Summaries";

            financialYear = new YummyYear(DateTime.Now.Year);
            sFinancialYear = financialYear.ToString();

            employer          = null;     
            GrandTotalCount   = null;
            TotalCount        = null;
            paymentSummaries  = new ObservableCollection<Yummy.Payroll.PaygSummary>();
            // The view wraps the same collection, so Clear and Add in RunQuery show directly in
            // the bound list.
            PaymentSummaries  = new ListCollectionView(paymentSummaries);

            GenerateCommand   = new DelegateCommand<string>(ExecuteGenerate, CanExecuteGenerate);
            EmailCommand      = new DelegateCommand( ExecuteEmail, CanExecuteEmail);

            // appSettings must not be null here; reports go into a PaymentSummaries subfolder,
            // e.g. C:\out becomes C:\out\PaymentSummaries.
            OutputFolder = System.IO.Path.Combine(appSettings.OutputFolder, "PaymentSummaries");

            initReporter(OutputFolder, logger);

            contractors   = new ObservableCollection<Yummy.Contractors.Contractor>();
            Contractors   = new ListCollectionView(contractors);
            // Any selection change, including clearing it to null, starts a fresh summary query.
            Contractors.CurrentChanged += Contractors_CurrentChanged;
        }

        private readonly Yummy.Payroll.IPaygQueries paygQuery;
        private readonly Yummy.Contractors.IContractorQuery contractorQuery;
        private readonly Yummy.Types.IMessageStream mediator;
        private readonly Yummy.Logging.ILoggerFacade logger;
        private readonly Yummy.App.FarmAppSettings appSettings;

        readonly ObservableCollection<Yummy.Contractors.Contractor> contractors;
        private readonly ObservableCollection<Yummy.Payroll.PaygSummary> paymentSummaries;

        /// <summary>
        /// sFinancialYear is the text shown and typed, financialYear its parsed value (null when
        /// the text does not parse), and loadedFinYear the year whose contractor list and grand
        /// total are loaded.
        /// </summary>
        String sFinancialYear;
        int? loadedFinYear;
        YummyYear financialYear;
        public string FinancialYear { get => sFinancialYear; 
                                      set
                                      {
                                          // Input is dropped while a load is running.
                                          if (isLoading) return;
                                          if (value != sFinancialYear)
                                          {
                                              sFinancialYear = value;

                                              // Text that does not parse leaves financialYear
                                              // null; loadYear still runs, sets GrandTotalCount to
                                              // null, skips the contractors, and RunQuery empties
                                              // the list and nulls TotalCount.
                                              if (YummyYear.TryParse(sFinancialYear, out YummyYear result))
                                              {
                                                  financialYear = result;
                                              }
                                              else
                                              {
                                                  financialYear = null;
                                              }
                                              OnPropertyChanged(nameof(FinancialYear));
                                              // Started without awaiting, because a property
                                              // setter cannot await.
                                              _ = loadYear();
                                          }
                                      }
        }
        /// <summary>
        /// Reloads the grand total and contractor list only when no year is valid or the year's int
        /// value differs from loadedFinYear, and then it always reloads the summaries. Example:
        /// choosing a year that was already loaded goes straight to RunQuery.
        /// </summary>
        public async Task loadYear()
        {
            if (financialYear == null || !loadedFinYear.HasValue || loadedFinYear != (int)financialYear)
            {
                await getGrandTotal();
                await getContractors();                
            }
            await RunQuery();
        }

        Yummy.Contractors.Contractor employer;

        /// <summary>
        /// Shows "[none]" while no contractor is selected.
        /// </summary>
        public string EmployerName { get => employer != null? employer.ContractorName:"[none]"; }
        public bool IsTestMode    { get; private set; }

        /// <summary>
        /// isWorking marks a command in progress and isLoading a query; IsWorking is true only when
        /// both are set.
        /// </summary>
        bool isWorking = false, isLoading = false;
        /// <summary>
        /// Raised by each RunQuery call. Example: calls A (1) and B (2) overlap; when A's query
        /// returns, queryVersion is 2, so A leaves the list to B.
        /// </summary>
        int queryVersion = 0;
        public bool IsWorking { get =>  (isWorking && isLoading) ; }
        public bool IsLoading { get => isLoading;  }

        public string OutputFolder { get; private set; }

        public ListCollectionView Contractors   { get; private set; }
        public ListCollectionView PaymentSummaries { get; private set; }

        public Nullable<int> GrandTotalCount     { get; private set;  }

        public Nullable<int> TotalCount { get; private set; }
             
        private System.Collections.ObjectModel.ObservableCollection<String> messagelog = new ObservableCollection<string>();
        public System.Collections.ObjectModel.ObservableCollection<String>  MessageLog
        {
            get => messagelog; 
            set { messagelog = value; OnPropertyChanged(nameof(MessageLog)); }
        }

        /// <summary>
        /// A Subject calls each subscriber on the caller's thread during OnNext; messages sent
        /// while nothing is subscribed are lost.
        /// </summary>
        private System.Reactive.Subjects.Subject<string> messageSubject = new System.Reactive.Subjects.Subject<string>();         
        /// <summary>
        /// AsObservable hides the subject, so subscribers can read messages but cannot push them.
        /// </summary>
        public IObservable<string> MessageReceived => messageSubject.AsObservable();
        
        /// <summary>
        /// CurrentItem is null when the selection is cleared, as getContractors does, so employer
        /// becomes null and RunQuery empties the list.
        /// </summary>
        private void Contractors_CurrentChanged(object sender, EventArgs e)
        {
            var current = Contractors.CurrentItem as Yummy.Contractors.Contractor;

            employer = current;
            _ = RunQuery();            
        }

        #region "delegate commands"
        public DelegateCommand<String> GenerateCommand    { get;  private set; }
        public DelegateCommand EmailCommand    { get; private set; }

        public DelegateCommand GeneratePDFPaymentSummaryReportCommand { get; private set; }

        /// <summary>
        /// Writes one report per summary in the list, in list order. The first failure stops the
        /// loop, but the catch handles it, so isWorking is still cleared.
        /// </summary>
        private async void ExecuteGenerate(String arg)
        {
            // Returns without touching isWorking when no contractor or year is set.
            if (employer == null) return;
            if (financialYear == null) return;
            isWorking = true;
            log("Generating...");
            raise();

            try
            {
                log("---------generating payment summaries----------");
                // A new reporter is created for each run with the current OutputFolder.
                Yummy.Reporter.Payroll.PayrunReporter reporter = await Yummy.Reporter.Payroll.PayrunReporter.Create(OutputFolder, logger);

                foreach (var pg in paymentSummaries)
                {
                    await reporter.PaymentSummary(pg);
                }
                            
                log("Payment summaries generated for " + employer.ContractorName);
                log(OutputFolder);
            }
            catch (Exception e)
            {
                logError("---------error----------");
                logError(e.Message);
            }
            isWorking = false;
            raise();
        }
        /// <summary>
        /// Enabled only when no command is running and a contractor is selected; ExecuteGenerate
        /// checks the year itself.
        /// </summary>
        private bool CanExecuteGenerate(String arg)
        {
            if (isWorking) return false;
            if (employer == null) return false;
            return true;
        }

        /// <summary>
        /// Ids of contractors whose email command succeeded while this view model lives. It is kept
        /// only in memory and ignores the year.
        /// </summary>
        private readonly List<int> contractorsEmailed = new List<int>();
        /// <summary>
        /// Fetches the employer again, checks the delivery address and each summary's email, then
        /// sends one EmailPaymentSummariesCommand for the year and employer. The per-summary checks
        /// only count and log; they do not change what is sent.
        /// </summary>
        private async void ExecuteEmail()
        {
            isWorking = true;
            raise();

            // CanExecuteEmail ensures employer is set. The id is copied before the awaits, so
            // later steps use it even if the selection changes meanwhile.
            var employerId = employer.Id;
            Yummy.Contractors.Contractor emp = null;
            try
            {
                emp = await contractorQuery.GetAsync(employerId);
            }
            catch (Exception e)
            {
                logger.Error(e);
                logError(e.Message);
            }
            // A failed or empty lookup ends the run with isWorking cleared.
            if (emp == null)
            {
                isWorking = false;
                raise();
                return;
            }
            var sentTo = new List<String>();

            string productionRecipient = "nobody@vendor.example";
            string testRecipient = "nobody@vendor.example";
            string recipient = isTestingMode ? testRecipient : productionRecipient;

            var recipientEmailConfigured = appSettings.Org.PayrollEmail;
            var mailTo = new System.Net.Mail.MailAddress(recipient, "Payment Summaries");
            // The configured payroll address wins; the employer's business email is used only when
            // that setting is null.
            var deliverReportsTo = recipientEmailConfigured ?? emp.BusinessEmail;
			try
			{
				// Built only to check the address: MailAddress throws on null, empty or malformed
				// text, and any such throw ends the run.
				var v = new System.Net.Mail.MailAddress(deliverReportsTo, emp.ContractorName);
			}
			catch (Exception)
			{
                logger.Log(String.Format("Bad payroll email '{0}'", deliverReportsTo), Yummy.Logging.Category.Exception, Yummy.Logging.Priority.None);
                log(String.Format("Bad payroll email '{0}'", deliverReportsTo));
                isWorking = false;
				raise();
				return;
			}

			// Counts the summaries whose Email parses and logs each bad one. Example: 10 summaries
			// with 2 bad addresses log two errors and report 8.
			int countEmailsGood = 0;
            foreach (var pg in paymentSummaries)
            {
                try
                {
                    var _ = new System.Net.Mail.MailAddress(pg.Email);
                    ++countEmailsGood;
                }
                catch (FormatException formatError)
                {
                    logError((String.Format("bad email format for id: {0}, email: {1}, {2} ", pg.EmployeeId, pg.Email, formatError.Message)));
                }
                catch ( ArgumentNullException argumentNull)
                {
                    logError((String.Format("bad email for id: {0}, email: {1}, {2} ", pg.EmployeeId, pg.Email, argumentNull.Message)));
                }
                catch (ArgumentException argumentError)
                {
                    logError((String.Format("bad email for id: {0}, email: {1}, {2} ", pg.EmployeeId, pg.Email, argumentError.Message)));
                }
            }

            try
            {
                // Each send gets its own command id.
                var cmd        = new Yummy.Payroll.EmailPaymentSummariesCommand(Guid.NewGuid(), financialYear, employerId);
                var outcome     = await mediator.SendAsync(cmd);
                if (outcome.Success)
                {
                    logSuccess($"Email command delivered. {countEmailsGood} payment summaries will be emailed.");

                    // Recorded only on success, so a failed send leaves Email enabled to try
                    // again.
                    contractorsEmailed.Add(employerId);

                    await Task.Delay(1000);
                    log("Please don't click this button again until next year for this employer");                    
                }
                else
                {
                    logError(outcome.Message);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                logError(e.Message);
            }
            isWorking = false;

            // isWorking is already false, but the buttons keep their old state for three more
            // seconds because raise runs only after this pause.
            await Task.Delay(3000);
                raise();                
        }
        /// <summary>
        /// Requires the SuperUser or Payroll role, no running command, a valid year and a selected
        /// contractor not yet emailed. Example: after contractor 12 is emailed, Email stays
        /// disabled whenever 12 is selected, in any year.
        /// </summary>
        private bool CanExecuteEmail()
        {
            if (!appSettings.YummyUser.IsInRole("SuperUser") && !appSettings.YummyUser.IsInRole("Payroll")) return false;
            if (isWorking) return false;
            if (financialYear == null) return false;
            if (employer == null) return false;
            if (contractorsEmailed.Contains(employer.Id)) return false;
            return true;
        }

        #endregion

        /// <summary>
        /// ILoadByDate entry point. The year comes from the date's Year, and writing the backing
        /// fields directly skips the setter's isLoading guard before loadYear reloads.
        /// </summary>
        public async Task RunQuery(DateTime date)
        {
            OnPropertyChanged(nameof(IsWorking));
            financialYear = new YummyYear(date.Year);
            sFinancialYear = financialYear.ToString();
            
            OnPropertyChanged(nameof(FinancialYear));
            await loadYear();
        }
        public async Task RunQuery()
        {
            if (isLoading) System.Console.WriteLine("F##K it's already loading");
            // A second call is not blocked; the newest call wins and results of an older call
            // that is still awaiting are dropped.
            var version = ++queryVersion;
            isLoading = true;
            OnPropertyChanged(nameof(IsWorking));
            // Cleared before the query, so the old contractor's rows vanish at once.
            paymentSummaries.Clear();

            if (employer != null && financialYear != null )
            {
                try
                {
                    var finDateEnd = new YummyYear((int)financialYear);
                    var payments = await paygQuery.GetForContractorAsync(
                                    finDateEnd,
                                    employer.Id);
                    if (version != queryVersion) return;
                    var list = payments.ToList();
                    TotalCount = list.Count;
                    // Each Add raises its own collection change on the bound view.
                    list.ForEach(a => { paymentSummaries.Add(a); });
                }
                catch (Exception e)
                {
                    logError("Problem loading: "+ e.Message);
                }
            }
            else
            {
                // Without a contractor or year the list stays empty and the count shows nothing.
                TotalCount = null;
            }
            OnPropertyChanged(nameof(TotalCount));
            raise();
            isLoading = false;
            // Raised again after isLoading is cleared, so bindings see the final IsWorking.
            OnPropertyChanged(nameof(IsWorking));            
        }
        /// <summary>
        /// Unlike the other loaders it has no try/catch, so a failure passes up to loadYear's
        /// caller.
        /// </summary>
        private async Task getGrandTotal()
        {
            if (financialYear != null)
            {
                int count = await paygQuery.CountForFYAsync(financialYear);
                GrandTotalCount = count;
            }else
            {
                GrandTotalCount = null;
            }
            OnPropertyChanged( nameof(GrandTotalCount));
        }
        /// <summary>
        /// Clearing the list and the current item makes Contractors_CurrentChanged null employer,
        /// so a contractor must be picked again after a year change.
        /// </summary>
        private async Task getContractors()
        {
            if (financialYear == null) return;
            contractors.Clear();
            Contractors.MoveCurrentTo(null);
            var anywhereInFinYear = financialYear;
            try
            {
                var emplQ = await contractorQuery.GetPaidAsync(anywhereInFinYear);
                var employers = emplQ.ToList();
                employers.ForEach(a => { contractors.Add(a); });
            }
            catch (Exception e)
            {
                logError("Problem loading contractors: " + e.Message);
            }
            OnPropertyChanged(nameof(Contractors));
            // Set even when the query failed, so loadYear does not reload the same year again.
            loadedFinYear = (int)anywhereInFinYear;
        }
        /// <summary>
        /// The "error: " and "success: " prefixes are what the view's newMessage matches to pick
        /// the line colour.
        /// </summary>
        void logError(string msg)
        {
            messageSubject.OnNext("error: "+msg);
        }
        void log(string msg)
        {
            // A null message becomes an empty line, so subscribers never receive null.
            messageSubject.OnNext( msg?? "");
        }
        void logSuccess(string msg)
        {
            messageSubject.OnNext("success: " + msg);
        }
        /// <summary>
        /// Makes both commands query CanExecute again and refreshes IsWorking; call it after any
        /// change to isWorking, isLoading, employer or financialYear.
        /// </summary>
        void raise()
        {
            GenerateCommand.RaiseCanExecuteChanged();
            EmailCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(IsWorking));
        }
        public PaygSummary[] noSummaries= new PaygSummary[] { };

        Yummy.Reporter.Payroll.PayrunReporter reporter = null;
        private async void initReporter(string outputFolder, Yummy.Logging.ILoggerFacade logger)
        {
            reporter = await Yummy.Reporter.Payroll.PayrunReporter.Create(outputFolder, logger);
        }
    }
}
