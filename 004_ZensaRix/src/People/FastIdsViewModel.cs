using System;
using System.Linq;
using Talredex.Client;
using Talredex.Worker;
using Talredex.Workplace;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using Yummy.Alg;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Contractors;
using Contractor = Yummy.Contractors.Contractor; // not Talredex.Workplace.Contractor
using IEmployeeQuery = Yummy.Employees.IEmployeeQuery; // not Talredex.Workplace.IEmployeeQuery
using Yummy.Employees;
using Yummy.Types;
using ZensaRix.App;
using ZensaRix.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.RenderTree;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Talredex.Client;
using Talredex.Worker;
using Talredex.Workplace;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using SkiaSharp;
using ZensaRix.App;
using ZensaRix.Utils;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Types;
using Talredex.Super;
using System.Text.Json;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Text;
using System.Web;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Identity.Client;
using System.IdentityModel.Tokens.Jwt;
using PDFtoImage;
using System.Media;
using Yummy.Client.UI;
using Yummy.App;
using Yummy.Alg;
using Punfai.Report;
using Punfai.Report.Wpf;
using Punfai.Report.OfficeOpenXml;
using Yummy.Reporter;
using System.Printing;

namespace ZensaRix.People

{
  /// <summary>
  /// Implements IDisposable because it owns a camera view model and a subscription to its photo
  /// events; Dispose releases both once and ignores any later call.
  /// </summary>
  public class FastIdsViewModel : NavigationViewModelBase, IPeoplePage, IDisposable
  {
    private readonly Yummy.App.FarmAppSettings farmApp;
    private readonly Talredex.Client.Commander commander;
    private readonly IEmployeeQuery employeeQuery;
    private readonly IEmployeeImageQuery employeeImageQuery;
    private readonly IContractorQuery contractorQuery;
    private readonly IWorkerQuery workerQuery;
    private readonly IMessageStream messageStream;
    private readonly IWorkerIntakeQuery workerIntakeQuery;
    /// <summary>
    /// Each prefix is joined with the organisation code, so every organisation on the same machine
    /// keeps its own remembered contractor, pay options, field switches and print layout.
    /// </summary>
    private const string LastContractorSettingKeyPrefix = "fastIdsLastContractorId";
    private const string LastEmploymentBasisSettingKeyPrefix = "fastIdsLastEmploymentBasis";
    private const string LastClassificationLevelSettingKeyPrefix = "fastIdsLastClassificationLevel";
    private const string LastTaxTypeSettingKeyPrefix = "fastIdsLastTaxType";
    private const string LastIncludeDateOfBirthSettingKeyPrefix = "fastIdsIncludeDateOfBirth";
    private const string LastIncludeEmailSettingKeyPrefix = "fastIdsIncludeEmail";
    private const string LastIncludePassportSettingKeyPrefix = "fastIdsIncludePassport";
    private const string LastIncludePhotoSettingKeyPrefix = "fastIdsIncludePhoto";
    private const string LastPrintLayoutSettingKeyPrefix = "fastIdsPrintLayout";
    private const string LastHostSelectionSettingKeyPrefix = "fastIdsHostSelection";
    /// <summary>
    /// Local employee summaries, loaded on the first duplicate check and reused after that; nothing
    /// in this class reloads them, so people added later are found through the rows list instead.
    /// </summary>
    private List<Yummy.Employees.EmployeeSummary> localEmployees = null;
    private string message;
    private string employerPolicyMessage;
    private string selectedEmployerName;
    private Contractor selectedContractor = null;
    private bool isEmployerContractor = false;
    private bool isEmployerHomeDb = false;
    private bool isLoadingEmployerContext = false;
    private FastIdsRowVM selectedRow = null;
    private FastIdsRowVM duplicateCandidate = null;
    private Yummy.Employees.EmployeeSummary localDuplicateCandidate = null;
    private string duplicateWarningTitle;
    private string duplicateWarningMessage;
    private string matchRecordLabel;
    private string matchFirstName;
    private string matchLastName;
    private string matchKnownAs;
    private string matchDateOfBirth;
    private string matchEmail;
    private string matchPassportNumber;
    private bool duplicateWarningVisible = false;
    /// <summary>
    /// The command that raised the current duplicate warning; ContinueAnyway resends a copy of it
    /// with CreateAnyway set, and it is cleared along with the warning.
    /// </summary>
    private Talredex.Workplace.CreateFastIdLocalEmployeeCommand pendingDuplicateCommand = null;
    private string pendingDuplicateContractorName = null;
    private IDisposable photoTakenSubscription = null;
    private bool photoIsSaving = false;
    private bool photoIsDirty = false;
    private string photoMessage;
    /// <summary>
    /// Increased by every photo load and every clear; an async load compares the value it captured
    /// with this one and drops its result once a newer load or clear has started.
    /// </summary>
    private int photoLoadToken = 0;
    private IdCardLayout selectedPrintLayout = IdCardLayout.HardPortrait;
    /// <summary>
    /// While true, the pay option setters and the field switch setters do not write to the local
    /// configuration; it covers field defaults as well as pay defaults.
    /// </summary>
    private bool restoringPayDefaults = false;
    /// <summary>
    /// While true, SaveSelectedHosts ignores the change callbacks fired by host options whose
    /// selection is being restored.
    /// </summary>
    private bool restoringHostSelection = false;
    private bool isDisposed = false;
    private readonly ObservableCollection<Contractor> contractors = new ObservableCollection<Contractor>();
    private readonly ObservableCollection<FastIdsHostOptionVM> hostOptions = new ObservableCollection<FastIdsHostOptionVM>();
    /// <summary>
    /// Only employers that were found are cached, so an id with no match is queried again on the
    /// next selection.
    /// </summary>
    private readonly Dictionary<int, Talredex.Worker.Employer> employerCache = new Dictionary<int, Talredex.Worker.Employer>();
    private readonly ObservableCollection<FastIdsRowVM> rows = new ObservableCollection<FastIdsRowVM>();
    public ObservableCollection<EmploymentBasis> EmploymentBasisOptions { get; } = new ObservableCollection<EmploymentBasis>();
    /// <summary>
    /// Fixed list; RestorePayDefaults only accepts a saved level that is one of these five strings.
    /// </summary>
    public string[] ClassificationLevelOptions { get; } = new string[] { "Level 1", "Level 2", "Level 3", "Level 4", "Level 5" };
    public ObservableCollection<TaxTableType> TaxTypeOptions { get; } = new ObservableCollection<TaxTableType>();

    private string firstName;
    private string lastName;
    private string knownAs;
    private DateTime? dateOfBirth = null;
    private string email;
    private string passportNumber;
    private DateTime startDate;
    private EmploymentBasis selectedEmploymentBasis = null;
    private string classificationLevel;
    private TaxTableType selectedTaxType = null;
    private bool includeDateOfBirth;
    private bool includePassport = false;
    private bool includeEmail;
    private bool includePhoto;
    /// <summary>
    /// Creates the collections and the camera, but no commands; the other constructor chains here
    /// first and then creates them.
    /// </summary>
    public FastIdsViewModel()
    {
      this.Title = "Fast IDs";

      Rows = rows;
      Contractors = contractors;
      HostOptions = hostOptions;
      CameraVM = new ZensaRix.People.Employees.EmployeeCameraViewModel
      {
        ShowStats = false
      };
      // Kept so Dispose can end the subscription; every captured photo marks the capture dirty and
      // updates the photo message.
      photoTakenSubscription = CameraVM.PhotoTaken.Subscribe(_ => HandlePhotoTaken());
    }

    /// <summary>
    /// The image and intake queries are obtained by casting the passed queries and are null when
    /// those interfaces are not implemented; the photo, print and readiness paths check for null
    /// before using them.
    /// </summary>
    public FastIdsViewModel(Yummy.App.FarmAppSettings farmApp, Talredex.Client.Commander commander, IEmployeeQuery employeeQuery, IContractorQuery contractorQuery, IWorkerQuery workerQuery, IMessageStream messageStream)
      : this()
    {
      this.farmApp = farmApp;
      this.commander = commander;
      this.employeeQuery = employeeQuery;
      employeeImageQuery = employeeQuery as IEmployeeImageQuery;
      this.contractorQuery = contractorQuery;
      this.workerQuery = workerQuery;
      this.messageStream = messageStream;
      workerIntakeQuery = workerQuery as IWorkerIntakeQuery;

      // Only Create has a CanExecute guard; ContinueAnyway is meant to be used from the duplicate
      // warning and, with no pending command, still goes through CanCreate in ExecuteCreate.
      CreateCommand = new DelegateCommand(() => ExecuteCreate(false), CanCreate);
      ContinueAnywayCommand = new DelegateCommand(() => ExecuteCreate(true));
      SelectDuplicateCommand = new DelegateCommand(ExecuteSelectDuplicate);
      ClearCommand = new DelegateCommand(ClearEntry);
      ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
      SavePhotoCommand = new DelegateCommand(async () => await ExecuteSavePhotoAsync(), CanSavePhoto);
      ClearPhotoCommand = new DelegateCommand(async () => await ClearPhotoCaptureAsync(), CanClearPhoto);

      // restoringPayDefaults is set before the defaults below so that the basis, level, tax and
      // field switch setters do not save these built-in values over the operator's stored choices.
      StartDate = DateTime.Today;
      restoringPayDefaults = true;
      LoadFallbackEmploymentOptions();
      LoadFallbackTaxTypeOptions();
      // Prefers the option with code "C", falling back to the first option when no such code
      // exists.
      SelectedEmploymentBasis = EmploymentBasisOptions.FirstOrDefault(a => a.Code == "C") ?? EmploymentBasisOptions.FirstOrDefault();
      ClassificationLevel = "Level 1";
      SelectedTaxType = TaxTypeOptions.FirstOrDefault(a => a.TaxType == "res") ?? TaxTypeOptions.FirstOrDefault();
      IncludeDateOfBirth = true;
      IncludeEmail = true;
      IncludePassport = false;
      IncludePhoto = true;
      // This matches the field's initial value, so the setter returns early and raises nothing.
      SelectedPrintLayout = IdCardLayout.HardPortrait;
      restoringPayDefaults = false;
      EmployerPolicyMessage = "Choose an employer or contractor to begin.";
    }

    public ObservableCollection<Contractor> Contractors { get; }
    public ObservableCollection<FastIdsHostOptionVM> HostOptions { get; }
    public ObservableCollection<FastIdsRowVM> Rows { get; }

    public string Message
    {
      get { return message; }
      set
      {
        message = value;
        OnPropertyChanged("Message");
      }
    }

    public string EmployerPolicyMessage
    {
      get { return employerPolicyMessage; }
      set
      {
        employerPolicyMessage = value;
        OnPropertyChanged("EmployerPolicyMessage");
        // HasEmployerPolicyMessage is computed from this value, so its change is raised in the
        // same setter.
        OnPropertyChanged("HasEmployerPolicyMessage");
      }
    }

    public bool HasEmployerPolicyMessage => !string.IsNullOrWhiteSpace(EmployerPolicyMessage);

    public string SelectedEmployerName
    {
      get { return selectedEmployerName; }
      set
      {
        selectedEmployerName = value;
        OnPropertyChanged("SelectedEmployerName");
      }
    }

    /// <summary>
    /// Setting this changes IsEmployerHostDb, UniversalIdRequired and all host panel properties, so
    /// each of them is raised here.
    /// </summary>
    public bool IsEmployerContractor
    {
      get { return isEmployerContractor; }
      set
      {
        isEmployerContractor = value;
        OnPropertyChanged("IsEmployerContractor");
        OnPropertyChanged("IsEmployerHostDb");
        OnPropertyChanged("UniversalIdRequired");
        RaiseHostOptionProperties();
      }
    }

    public bool IsEmployerHomeDb
    {
      get { return isEmployerHomeDb; }
      set
      {
        isEmployerHomeDb = value;
        OnPropertyChanged("IsEmployerHomeDb");
        OnPropertyChanged("IsEmployerHostDb");
        OnPropertyChanged("UniversalIdRequired");
        // UniversalIdRequired feeds CanCreate, so the Create button's enabled state is refreshed
        // whenever the home-database flag changes.
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// With an employer linked: home database equal to this organisation makes UniversalIdRequired
    /// true; any other home database makes IsEmployerHostDb true. Without an employer both are
    /// false.
    /// </summary>
    public bool IsEmployerHostDb => IsEmployerContractor && !IsEmployerHomeDb;
    public bool UniversalIdRequired => IsEmployerContractor && IsEmployerHomeDb;

    public bool IsLoadingEmployerContext
    {
      get { return isLoadingEmployerContext; }
      set
      {
        isLoadingEmployerContext = value;
        OnPropertyChanged("IsLoadingEmployerContext");
      }
    }

    /// <summary>
    /// Read from the collection count, which raises no property change of its own, so
    /// RaiseHostOptionProperties is called after every change to the host options.
    /// </summary>
    public bool HasHostOptions => HostOptions.Count > 0;

    public bool ShowHostsPanel => IsEmployerContractor;

    public bool HostSelectionEnabled => IsEmployerContractor && HasHostOptions;

    /// <summary>
    /// Picks one of three texts: no employer-linked contractor, employer-linked but no host options
    /// loaded, or host options available.
    /// </summary>
    public string HostSelectionMessage
    {
      get
      {
        if (!IsEmployerContractor)
        {
          return "Choose an employer to show linked host farms.";
        }

        if (!HasHostOptions)
        {
          return "No linked host farms loaded for this employer.";
        }

        return "Selected hosts will be used for new rows when host placement is enabled.";
      }
    }

    /// <summary>
    /// The name, birth date, email and passport setters refresh Create because CanCreate or
    /// HasUniversalIdInput reads them; KnownAs and StartDate do not affect Create.
    /// </summary>
    public string FirstName
    {
      get { return firstName; }
      set
      {
        firstName = value;
        OnPropertyChanged("FirstName");
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public string LastName
    {
      get { return lastName; }
      set
      {
        lastName = value;
        OnPropertyChanged("LastName");
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public string KnownAs
    {
      get { return knownAs; }
      set
      {
        knownAs = value;
        OnPropertyChanged("KnownAs");
      }
    }

    public DateTime? DateOfBirth
    {
      get { return dateOfBirth; }
      set
      {
        dateOfBirth = value;
        OnPropertyChanged("DateOfBirth");
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public string Email
    {
      get { return email; }
      set
      {
        email = value;
        OnPropertyChanged("Email");
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public string PassportNumber
    {
      get { return passportNumber; }
      set
      {
        passportNumber = value;
        OnPropertyChanged("PassportNumber");
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public DateTime StartDate
    {
      get { return startDate; }
      set
      {
        startDate = value;
        OnPropertyChanged("StartDate");
      }
    }

    public EmploymentBasis SelectedEmploymentBasis
    {
      get { return selectedEmploymentBasis; }
      set
      {
        selectedEmploymentBasis = value;
        OnPropertyChanged("SelectedEmploymentBasis");
        OnPropertyChanged("EmploymentBasis");
        // Each pay option change is saved at once unless restoringPayDefaults is set.
        SavePayDefaults();
      }
    }

    /// <summary>
    /// The code sent in the create command; "C" is used when nothing is selected.
    /// </summary>
    public string EmploymentBasis => SelectedEmploymentBasis?.Code ?? "C";

    public string ClassificationLevel
    {
      get { return classificationLevel; }
      set
      {
        classificationLevel = value;
        OnPropertyChanged("ClassificationLevel");
        SavePayDefaults();
      }
    }

    public TaxTableType SelectedTaxType
    {
      get { return selectedTaxType; }
      set
      {
        selectedTaxType = value;
        OnPropertyChanged("SelectedTaxType");
        OnPropertyChanged("TaxType");
        SavePayDefaults();
      }
    }

    /// <summary>
    /// The tax code sent in the create command; "res" is used when nothing is selected.
    /// </summary>
    public string TaxType => SelectedTaxType?.TaxType ?? "res";

    public bool IncludeDateOfBirth
    {
      get { return includeDateOfBirth; }
      set
      {
        includeDateOfBirth = value;
        OnPropertyChanged("IncludeDateOfBirth");
        // The include switches are saved and Create is refreshed, since they decide which identity
        // fields count toward the Universal ID check.
        SaveFieldDefaults();
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public bool IncludePassport
    {
      get { return includePassport; }
      set
      {
        includePassport = value;
        OnPropertyChanged("IncludePassport");
        SaveFieldDefaults();
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public bool IncludeEmail
    {
      get { return includeEmail; }
      set
      {
        includeEmail = value;
        OnPropertyChanged("IncludeEmail");
        SaveFieldDefaults();
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public bool IncludePhoto
    {
      get { return includePhoto; }
      set
      {
        includePhoto = value;
        OnPropertyChanged("IncludePhoto");
        OnPropertyChanged("ShowPhotoSection");
        SaveFieldDefaults();
        // Pushes the new photo requirement onto every existing row as well as new ones.
        ApplyPhotoRequirementToRows();
        RaisePhotoProperties();
      }
    }

    public IdCardLayout SelectedPrintLayout
    {
      get { return selectedPrintLayout; }
      set
      {
        // Returning on an unchanged value avoids a settings save and redundant notifications.
        if (selectedPrintLayout == value)
        {
          return;
        }

        selectedPrintLayout = value;
        OnPropertyChanged("SelectedPrintLayout");
        OnPropertyChanged("PrintHardCard");
        OnPropertyChanged("PrintPaperFold");
        SaveFieldDefaults();
      }
    }

    /// <summary>
    /// Works like a radio button: setting true selects this layout, setting false does nothing, and
    /// PrintPaperFold is notified through the SelectedPrintLayout setter.
    /// </summary>
    public bool PrintHardCard
    {
      get { return SelectedPrintLayout == IdCardLayout.HardPortrait; }
      set
      {
        if (value)
        {
          SelectedPrintLayout = IdCardLayout.HardPortrait;
        }
      }
    }

    public bool PrintPaperFold
    {
      get { return SelectedPrintLayout == IdCardLayout.FoldableA4; }
      set
      {
        if (value)
        {
          SelectedPrintLayout = IdCardLayout.FoldableA4;
        }
      }
    }

    public Contractor SelectedContractor
    {
      get { return selectedContractor; }
      set
      {
        // Re-selecting the same contractor does not reload its employer context or clear the host
        // options.
        if (selectedContractor == value)
        {
          return;
        }

        selectedContractor = value;
        OnPropertyChanged("SelectedContractor");
        SaveSelectedContractor();
        // The returned task is not awaited, so the setter returns before loading ends;
        // LoadEmployerContextAsync checks SelectedContractor after its await and drops results for
        // a contractor no longer selected.
        LoadEmployerContextAsync(value);
        CreateCommand.RaiseCanExecuteChanged();
      }
    }

    public FastIdsRowVM SelectedRow
    {
      get { return selectedRow; }
      set
      {
        if (selectedRow == value)
        {
          return;
        }

        selectedRow = value;
        OnPropertyChanged("SelectedRow");
        OnPropertyChanged("HasSelectedRow");
        OnPropertyChanged("ShowPhotoSection");
        RaisePhotoProperties();
        // Started without awaiting; LoadSelectedRowPhotoAsync uses photoLoadToken to ignore
        // results once another row is selected.
        _ = LoadSelectedRowPhotoAsync();
      }
    }

    public bool HasSelectedRow => SelectedRow != null;

    public ZensaRix.People.Employees.EmployeeCameraViewModel CameraVM { get; }
    /// <summary>
    /// True only after a row has an employee id, which it gets when the server confirms the save.
    /// </summary>
    public bool HasPhotoTarget => SelectedRow?.EmployeeId.HasValue == true;
    public bool ShowPhotoSection => IncludePhoto && HasSelectedRow;
    public bool PhotoControlsVisible => IncludePhoto && HasPhotoTarget;

    public bool PhotoIsSaving
    {
      get { return photoIsSaving; }
      private set
      {
        photoIsSaving = value;
        OnPropertyChanged("PhotoIsSaving");
        RaisePhotoProperties();
      }
    }

    public bool PhotoIsDirty
    {
      get { return photoIsDirty; }
      private set
      {
        photoIsDirty = value;
        OnPropertyChanged("PhotoIsDirty");
        RaisePhotoProperties();
      }
    }

    public string PhotoMessage
    {
      get { return photoMessage; }
      private set
      {
        photoMessage = value;
        OnPropertyChanged("PhotoMessage");
      }
    }

    public string PhotoTargetMessage
    {
      get
      {
        if (!HasPhotoTarget)
        {
          return HasSelectedRow ? "Save the employee before adding photo." : "Select a row to add photo.";
        }

        // For a row saved as employee 123 this reads "Photo for #123".
        return $"Photo for #{SelectedRow.EmployeeId.Value}";
      }
    }

    public FastIdsRowVM DuplicateCandidate
    {
      get { return duplicateCandidate; }
      set
      {
        duplicateCandidate = value;
        OnPropertyChanged("DuplicateCandidate");
        OnPropertyChanged("CanSelectDuplicate");
      }
    }

    public Yummy.Employees.EmployeeSummary LocalDuplicateCandidate
    {
      get { return localDuplicateCandidate; }
      set
      {
        localDuplicateCandidate = value;
        OnPropertyChanged("LocalDuplicateCandidate");
        OnPropertyChanged("CanSelectDuplicate");
      }
    }

    public string DuplicateWarningTitle
    {
      get { return duplicateWarningTitle; }
      set
      {
        duplicateWarningTitle = value;
        OnPropertyChanged("DuplicateWarningTitle");
      }
    }

    public string DuplicateWarningMessage
    {
      get { return duplicateWarningMessage; }
      set
      {
        duplicateWarningMessage = value;
        OnPropertyChanged("DuplicateWarningMessage");
      }
    }

    public string MatchRecordLabel
    {
      get { return matchRecordLabel; }
      set
      {
        matchRecordLabel = value;
        OnPropertyChanged("MatchRecordLabel");
      }
    }

    public string MatchFirstName
    {
      get { return matchFirstName; }
      set
      {
        matchFirstName = value;
        OnPropertyChanged("MatchFirstName");
      }
    }

    public string MatchLastName
    {
      get { return matchLastName; }
      set
      {
        matchLastName = value;
        OnPropertyChanged("MatchLastName");
      }
    }

    public string MatchKnownAs
    {
      get { return matchKnownAs; }
      set
      {
        matchKnownAs = value;
        OnPropertyChanged("MatchKnownAs");
      }
    }

    public string MatchDateOfBirth
    {
      get { return matchDateOfBirth; }
      set
      {
        matchDateOfBirth = value;
        OnPropertyChanged("MatchDateOfBirth");
      }
    }

    public string MatchEmail
    {
      get { return matchEmail; }
      set
      {
        matchEmail = value;
        OnPropertyChanged("MatchEmail");
      }
    }

    public string MatchPassportNumber
    {
      get { return matchPassportNumber; }
      set
      {
        matchPassportNumber = value;
        OnPropertyChanged("MatchPassportNumber");
      }
    }

    public bool DuplicateWarningVisible
    {
      get { return duplicateWarningVisible; }
      set
      {
        duplicateWarningVisible = value;
        OnPropertyChanged("DuplicateWarningVisible");
      }
    }

    /// <summary>
    /// Only batch duplicates can be selected, because they are rows in the list; a local employee
    /// match is shown for information only.
    /// </summary>
    public bool CanSelectDuplicate => DuplicateCandidate != null;

    public DelegateCommand CreateCommand { get; }
    public DelegateCommand ContinueAnywayCommand { get; }
    public DelegateCommand SelectDuplicateCommand { get; }
    public DelegateCommand ClearCommand { get; }
    public DelegateCommand ChoosePrinterCommand { get; }
    public DelegateCommand SavePhotoCommand { get; }
    public DelegateCommand ClearPhotoCommand { get; }

    /// <summary>
    /// On a return visit contractors are already loaded, so only the pay options are refreshed and
    /// saved choices restored; the first visit loads contractors and pay options in parallel.
    /// </summary>
    public async System.Threading.Tasks.Task LoadAsync()
    {
      if (contractors.Count > 0)
      {
        await LoadPayDefaultOptionsAsync();
        RestoreFieldDefaults();
        RestoreSelectedContractor();
        return;
      }

      Message = "Loading defaults...";

      try
      {
        var contractorsTask = contractorQuery.GetAllAsync();
        var payDefaultsTask = LoadPayDefaultOptionsAsync();

        // Archived contractors and recruiters are left out, and the rest are shown in name order.
        foreach (var contractor in (await contractorsTask).Where(a => !a.Archived && !a.IsRecruiter).OrderBy(a => a.ContractorName))
        {
          contractors.Add(contractor);
        }

        await payDefaultsTask;
        RestorePayDefaults();
        RestoreFieldDefaults();
        // Runs after the field defaults are restored; selecting a contractor starts
        // LoadEmployerContextAsync, which restores field defaults again for that contractor.
        RestoreSelectedContractor();
        Message = null;
      }
      catch
      {
        Message = "Could not load contractors.";
      }
    }

    /// <summary>
    /// The flag stays set while the option lists are rebuilt, so the reselection inside
    /// SetEmploymentBasisOptions and SetTaxTypeOptions does not save; the stored choices are then
    /// reapplied.
    /// </summary>
    private async System.Threading.Tasks.Task LoadPayDefaultOptionsAsync()
    {
      restoringPayDefaults = true;

      try
      {
        await LoadEmploymentBasisOptionsAsync();
        await LoadTaxTypeOptionsAsync();
      }
      finally
      {
        restoringPayDefaults = false;
      }

      RestorePayDefaults();
    }

    /// <summary>
    /// Any failure is swallowed and the fallback options loaded in the constructor stay in place.
    /// </summary>
    private async System.Threading.Tasks.Task LoadEmploymentBasisOptionsAsync()
    {
      if (employeeQuery == null)
      {
        return;
      }

      try
      {
        var options = await employeeQuery.GetEmploymentBasesAsync();
        SetEmploymentBasisOptions(options);
      }
      catch
      {
      }
    }

    private async System.Threading.Tasks.Task LoadTaxTypeOptionsAsync()
    {
      if (employeeQuery == null)
      {
        return;
      }

      try
      {
        var result = await employeeQuery.GetTaxTypesAsync();
        // The list is replaced only when the query succeeded and returned a value.
        if (result.SuccessWithValue)
        {
          SetTaxTypeOptions(result.Result);
        }
      }
      catch
      {
      }
    }

    private void LoadFallbackEmploymentOptions()
    {
      SetEmploymentBasisOptions(Yummy.Employees.EmploymentBasis.GetStandardList());
    }

    private void LoadFallbackTaxTypeOptions()
    {
      SetTaxTypeOptions(new[]
      {
        new TaxTableType("res", "Resident"),
        new TaxTableType("whm", "Working Holiday Maker"),
        new TaxTableType("swp", "Seasonal Worker Program"),
      });
    }

    /// <summary>
    /// Merges the server options with the standard list, keeps the first entry for each code
    /// (server entries come first, so they win), and orders by Id. If the server returns codes A
    /// and B and the standard list has A and D, the result holds the server's A and B plus the
    /// standard D.
    /// </summary>
    private void SetEmploymentBasisOptions(IEnumerable<EmploymentBasis> options)
    {
      var currentCode = EmploymentBasis;
      var orderedOptions = (options ?? Enumerable.Empty<EmploymentBasis>())
        .Concat(Yummy.Employees.EmploymentBasis.GetStandardList())
        .Where(a => !string.IsNullOrWhiteSpace(a.Code))
        .GroupBy(a => a.Code)
        .Select(a => a.First())
        .OrderBy(a => a.Id)
        .ToList();

      EmploymentBasisOptions.Clear();
      foreach (var option in orderedOptions)
      {
        EmploymentBasisOptions.Add(option);
      }

      // Keeps the code that was selected before the rebuild, then falls back to "C", then to the
      // first option.
      SelectedEmploymentBasis = EmploymentBasisOptions.FirstOrDefault(a => a.Code == currentCode) ?? EmploymentBasisOptions.FirstOrDefault(a => a.Code == "C") ?? EmploymentBasisOptions.FirstOrDefault();
    }

    /// <summary>
    /// Same merge as the employment bases, against the three built-in tax types, but ordered by
    /// Description. If the server only returns "whm", the built-in "res" and "swp" are still added.
    /// </summary>
    private void SetTaxTypeOptions(IEnumerable<TaxTableType> options)
    {
      var currentType = TaxType;
      var fallbackOptions = new[]
      {
        new TaxTableType("res", "Resident"),
        new TaxTableType("whm", "Working Holiday Maker"),
        new TaxTableType("swp", "Seasonal Worker Program"),
      };
      var orderedOptions = (options ?? Enumerable.Empty<TaxTableType>())
        .Concat(fallbackOptions)
        .Where(a => !string.IsNullOrWhiteSpace(a.TaxType))
        .GroupBy(a => a.TaxType)
        .Select(a => a.First())
        .OrderBy(a => a.Description)
        .ToList();

      TaxTypeOptions.Clear();
      foreach (var option in orderedOptions)
      {
        TaxTypeOptions.Add(option);
      }

      // Keeps the previous tax code when it still exists, else "res", else the first option.
      SelectedTaxType = TaxTypeOptions.FirstOrDefault(a => a.TaxType == currentType) ?? TaxTypeOptions.FirstOrDefault(a => a.TaxType == "res") ?? TaxTypeOptions.FirstOrDefault();
    }

    private string LastContractorSettingKey => LastContractorSettingKeyPrefix + farmApp?.Org?.Code;
    private string LastEmploymentBasisSettingKey => LastEmploymentBasisSettingKeyPrefix + farmApp?.Org?.Code;
    private string LastClassificationLevelSettingKey => LastClassificationLevelSettingKeyPrefix + farmApp?.Org?.Code;
    private string LastTaxTypeSettingKey => LastTaxTypeSettingKeyPrefix + farmApp?.Org?.Code;
    private string LastIncludeDateOfBirthSettingKey => LastIncludeDateOfBirthSettingKeyPrefix + farmApp?.Org?.Code;
    private string LastIncludeEmailSettingKey => LastIncludeEmailSettingKeyPrefix + farmApp?.Org?.Code;
    private string LastIncludePassportSettingKey => LastIncludePassportSettingKeyPrefix + farmApp?.Org?.Code;
    private string LastIncludePhotoSettingKey => LastIncludePhotoSettingKeyPrefix + farmApp?.Org?.Code;
    private string LastPrintLayoutSettingKey => LastPrintLayoutSettingKeyPrefix + farmApp?.Org?.Code;
    /// <summary>
    /// Also carries the employer id after an underscore, so each employer keeps its own remembered
    /// host farm selection.
    /// </summary>
    private string LastHostSelectionSettingKey(int employerId) => $"{LastHostSelectionSettingKeyPrefix}{farmApp?.Org?.Code}_{employerId}";

    /// <summary>
    /// A saved code or level that no longer matches an option leaves the current selection
    /// unchanged.
    /// </summary>
    private void RestorePayDefaults()
    {
      if (farmApp?.LocalConfig == null)
      {
        return;
      }

      restoringPayDefaults = true;

      try
      {
        var basisCode = farmApp.LocalConfig.Get(LastEmploymentBasisSettingKey);
        if (!string.IsNullOrWhiteSpace(basisCode))
        {
          SelectedEmploymentBasis = EmploymentBasisOptions.FirstOrDefault(a => a.Code == basisCode) ?? SelectedEmploymentBasis;
        }

        var level = farmApp.LocalConfig.Get(LastClassificationLevelSettingKey);
        if (!string.IsNullOrWhiteSpace(level) && ClassificationLevelOptions.Contains(level))
        {
          ClassificationLevel = level;
        }

        var taxType = farmApp.LocalConfig.Get(LastTaxTypeSettingKey);
        if (!string.IsNullOrWhiteSpace(taxType))
        {
          SelectedTaxType = TaxTypeOptions.FirstOrDefault(a => a.TaxType == taxType) ?? SelectedTaxType;
        }
      }
      finally
      {
        restoringPayDefaults = false;
      }
    }

    /// <summary>
    /// Writes all three pay values together and saves, so the stored set always reflects the
    /// current screen.
    /// </summary>
    private void SavePayDefaults()
    {
      if (restoringPayDefaults || farmApp?.LocalConfig == null)
      {
        return;
      }

      farmApp.LocalConfig.Set(LastEmploymentBasisSettingKey, EmploymentBasis);
      farmApp.LocalConfig.Set(LastClassificationLevelSettingKey, ClassificationLevel);
      farmApp.LocalConfig.Set(LastTaxTypeSettingKey, TaxType);
      farmApp.LocalConfig.Save();
    }

    /// <summary>
    /// A missing stored switch falls back to on for date of birth, email and photo, and off for
    /// passport. The same restoring flag keeps the setters from saving while values are restored.
    /// </summary>
    private void RestoreFieldDefaults()
    {
      if (farmApp?.LocalConfig == null)
      {
        return;
      }

      restoringPayDefaults = true;

      try
      {
        IncludeDateOfBirth = farmApp.LocalConfig.GetBoolean(LastIncludeDateOfBirthSettingKey) ?? true;
        IncludeEmail = farmApp.LocalConfig.GetBoolean(LastIncludeEmailSettingKey) ?? true;
        IncludePassport = farmApp.LocalConfig.GetBoolean(LastIncludePassportSettingKey) ?? false;
        IncludePhoto = farmApp.LocalConfig.GetBoolean(LastIncludePhotoSettingKey) ?? true;

        var layout = farmApp.LocalConfig.Get(LastPrintLayoutSettingKey);
        // Any parsed layout other than FoldableA4, and any missing or unparseable value, becomes
        // HardPortrait, so only the two supported layouts can be restored.
        if (!string.IsNullOrWhiteSpace(layout) && Enum.TryParse<IdCardLayout>(layout, out var layoutValue))
        {
          SelectedPrintLayout = layoutValue == IdCardLayout.FoldableA4 ? IdCardLayout.FoldableA4 : IdCardLayout.HardPortrait;
        }
        else
        {
          SelectedPrintLayout = IdCardLayout.HardPortrait;
        }
      }
      finally
      {
        restoringPayDefaults = false;
      }

      ApplyPhotoRequirementToRows();
    }

    private void SaveFieldDefaults()
    {
      if (restoringPayDefaults || farmApp?.LocalConfig == null)
      {
        return;
      }

      farmApp.LocalConfig.Set(LastIncludeDateOfBirthSettingKey, IncludeDateOfBirth);
      farmApp.LocalConfig.Set(LastIncludeEmailSettingKey, IncludeEmail);
      farmApp.LocalConfig.Set(LastIncludePassportSettingKey, IncludePassport);
      farmApp.LocalConfig.Set(LastIncludePhotoSettingKey, IncludePhoto);
      farmApp.LocalConfig.Set(LastPrintLayoutSettingKey, SelectedPrintLayout.ToString());
      farmApp.LocalConfig.Save();
    }

    private void ApplyPhotoRequirementToRows()
    {
      foreach (var row in Rows)
      {
        row.PhotoRequired = IncludePhoto;
      }
    }

    /// <summary>
    /// Does nothing when a contractor is already chosen, so a return visit keeps the current
    /// choice; a saved id that is missing from the loaded list, such as an archived contractor, is
    /// ignored.
    /// </summary>
    private void RestoreSelectedContractor()
    {
      if (SelectedContractor != null || farmApp?.LocalConfig == null)
      {
        return;
      }

      var contractorId = farmApp.LocalConfig.GetInt32(LastContractorSettingKey);
      if (contractorId == null)
      {
        return;
      }

      var contractor = Contractors.FirstOrDefault(a => a.Id == contractorId.Value);
      if (contractor != null)
      {
        SelectedContractor = contractor;
      }
    }

    private void SaveSelectedContractor()
    {
      if (selectedContractor == null || farmApp?.LocalConfig == null)
      {
        return;
      }

      farmApp.LocalConfig.Set(LastContractorSettingKey, selectedContractor.Id);
      farmApp.LocalConfig.Save();
    }

    /// <summary>
    /// The stored value is a comma-separated list of organisation codes matched without regard to
    /// case; with no stored value the options keep their initial selection.
    /// </summary>
    private void RestoreSelectedHosts(int employerId)
    {
      if (farmApp?.LocalConfig == null)
      {
        return;
      }

      var savedValue = farmApp.LocalConfig.Get(LastHostSelectionSettingKey(employerId));
      if (savedValue == null)
      {
        return;
      }

      var codes = new HashSet<string>(savedValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()), StringComparer.OrdinalIgnoreCase);
      restoringHostSelection = true;

      try
      {
        foreach (var option in HostOptions)
        {
          // Options that are not available, such as the current farm, are never selected even if
          // their code was saved.
          option.IsSelected = option.IsAvailable && codes.Contains(option.OrgCode);
        }
      }
      finally
      {
        restoringHostSelection = false;
      }
    }

    /// <summary>
    /// Passed to each host option as its change callback; it is skipped during a restore and when
    /// the selected contractor has no employer id, since the key needs that id.
    /// </summary>
    private void SaveSelectedHosts()
    {
      if (restoringHostSelection || selectedContractor?.EmployerId.HasValue != true || farmApp?.LocalConfig == null)
      {
        return;
      }

      var selectedCodes = GetSelectedHostOrgCodes();
      farmApp.LocalConfig.Set(LastHostSelectionSettingKey(selectedContractor.EmployerId.Value), string.Join(",", selectedCodes));
      farmApp.LocalConfig.Save();
    }

    /// <summary>
    /// Opens the printer choice stored under the "IDCardPrinter" setting name in the local
    /// configuration.
    /// </summary>
    private async void ExecuteChoosePrinter()
    {
      var printer = new ZensaRix.Printing.RegularPrinter("IDCardPrinter", farmApp.LocalConfig, farmApp.Logger);
      await printer.ChoosePrinter();
    }

    /// <summary>
    /// Either resends the pending duplicate command with CreateAnyway set, or runs CanCreate,
    /// builds the command, checks for a duplicate in the current list and then among local
    /// employees, and submits only when no warning is shown.
    /// </summary>
    private async void ExecuteCreate(bool ignoreDuplicateWarning)
    {
      if (ignoreDuplicateWarning && pendingDuplicateCommand != null)
      {
        // A non-destructive copy: the pending command keeps its id and values, and only
        // CreateAnyway changes.
        var command = pendingDuplicateCommand with
        {
          CreateAnyway = true
        };
        // Uses the contractor name saved when the warning appeared, so the row is labelled for the
        // contractor that the command was built for.
        var contractorName = pendingDuplicateContractorName ?? SelectedContractor?.ContractorName ?? "";

        ClearDuplicateWarning();
        await SubmitCreateCommand(command, contractorName);
        return;
      }

      if (!CanCreate())
      {
        Message = GetCreateBlockMessage();
        return;
      }

      var requestedCommand = BuildCreateCommand(ignoreDuplicateWarning);

      var batchDuplicate = FindCurrentBatchDuplicate();
      // When ContinueAnyway runs without a pending command, ignoreDuplicateWarning is true, so
      // matches are still searched for but never shown.
      if (batchDuplicate != null && !ignoreDuplicateWarning)
      {
        ShowCurrentBatchDuplicate(batchDuplicate, requestedCommand);
        return;
      }

      var localDuplicate = await FindLocalEmployeeDuplicateAsync();
      if (localDuplicate != null && !ignoreDuplicateWarning)
      {
        await ShowLocalDuplicateAsync(localDuplicate, requestedCommand);
        return;
      }

      ClearDuplicateWarning();
      await SubmitCreateCommand(requestedCommand, SelectedContractor.ContractorName);
    }

    /// <summary>
    /// Each command gets a new Guid. Names are trimmed or sent as null when blank, the email is
    /// also lowercased, the start date loses its time part, and date of birth, email and passport
    /// are sent only when their include switches are on.
    /// </summary>
    private Talredex.Workplace.CreateFastIdLocalEmployeeCommand BuildCreateCommand(bool createAnyway)
    {
      return new Talredex.Workplace.CreateFastIdLocalEmployeeCommand(
        Guid.NewGuid(),
        Clean(FirstName),
        Clean(LastName),
        Clean(KnownAs),
        SelectedContractor.Id,
        IncludeDateOfBirth ? DateOfBirth : null,
        IncludeEmail ? CleanEmail(Email) : null,
        IncludePassport ? CleanIdentityValue(PassportNumber) : null,
        StartDate.Date,
        EmploymentBasis,
        ClassificationLevel,
        TaxType,
        createAnyway);
    }

    /// <summary>
    /// The row is inserted at the top and selected before the post, and the entry fields are
    /// cleared, so the operator can type the next person while the server works.
    /// </summary>
    private async System.Threading.Tasks.Task SubmitCreateCommand(Talredex.Workplace.CreateFastIdLocalEmployeeCommand command, string contractorName)
    {
      var readiness = GetReadiness(command);
      // The current Universal ID flag and employer id are stored on the row, and the print,
      // upgrade and host placement methods are passed in so the row's own actions call back into
      // this view model.
      var row = new FastIdsRowVM(command, contractorName, null, readiness.Code, readiness.Message, UniversalIdRequired, SelectedContractor?.EmployerId, PrintRowAsync, UpgradeWorkerAsync, PlaceOnHostAsync);
      row.PhotoRequired = IncludePhoto;
      row.SetHostTargets(GetSelectedHostOrgCodes());
      rows.Insert(0, row);
      SelectedRow = row;
      ClearPersonFields();
      row.MarkSaving();

      var result = await commander.Post(command);

      // On a failed post the row is marked failed and HandleServerProblem may replace it with a
      // duplicate warning.
      if (!result.Success)
      {
        row.MarkFailed(result.Message);
        HandleServerProblem(result, row);
        return;
      }

      var outcome = result.GetWorkerIntakeOutcome();

      if (outcome?.HomeEmployeeId != null)
      {
        row.MarkSaved(outcome.HomeEmployeeId.Value);

        // The photo is loaded only if the operator has not moved to another row during the post.
        if (SelectedRow == row)
        {
          RaisePhotoProperties();
          await LoadSelectedRowPhotoAsync();
        }

        await MarkPeopleDirtyAsync("Fast IDs");

        // Runs after the People refresh message, so other screens can update while the readiness
        // check and any upgrade continue.
        await LoadWorkerReadinessAsync(row, outcome.HomeEmployeeId.Value);
      }
      else
      {
        row.MarkFailed(result.Message);
      }

      Message = "Saved. Keep entering the next worker.";
    }

    /// <summary>
    /// Tells other parts of the application that local people data changed; does nothing when no
    /// message stream was supplied.
    /// </summary>
    private async System.Threading.Tasks.Task MarkPeopleDirtyAsync(string source)
    {
      if (messageStream == null)
      {
        return;
      }

      await messageStream.SendAsync(new LocalDataChangedMessage(
        Guid.NewGuid(),
        LocalDataRefreshScope.People,
        source));
    }

    /// <summary>
    /// Marks the capture unsaved and says whether a face was found, since a missing face means the
    /// full photo is used as the face image.
    /// </summary>
    private void HandlePhotoTaken()
    {
      PhotoIsDirty = true;
      PhotoMessage = CameraVM.HasFace ? "Face detected. Save when ready." : "No face detected. Save will use the full photo as the face image.";
      RaisePhotoProperties();
    }

    /// <summary>
    /// The row and employee id are captured before any await, so the upload still goes to the
    /// original row if the selection changes meanwhile.
    /// </summary>
    private async System.Threading.Tasks.Task ExecuteSavePhotoAsync()
    {
      if (!CanSavePhoto())
      {
        return;
      }

      var row = SelectedRow;
      var employeeId = row.EmployeeId.Value;
      var hdBytes = CameraVM.PhotoBytes;
      // Uses the detected face crop when there is one; otherwise a face image is generated from
      // the full photo.
      var faceBytes = CameraVM.HasFace && CameraVM.FaceBytes != null ? CameraVM.FaceBytes : await ImageTool.GenerateFaceBytes(hdBytes);

      PhotoIsSaving = true;
      PhotoMessage = "Saving photo...";
      row.MarkPhotoUploadStarted();

      try
      {
        // The full photo and the thumbnail are uploaded one after the other, and the save counts
        // as done only when both uploads succeed.
        var hdResult = await messageStream.SendAsync(new UploadEmployeePhotoOperation(Guid.NewGuid(), employeeId, hdBytes, Talredex.ImageSize.HD));
        var faceResult = await messageStream.SendAsync(new UploadEmployeePhotoOperation(Guid.NewGuid(), employeeId, faceBytes, Talredex.ImageSize.Thumbnail));

        if (hdResult.Success && faceResult.Success)
        {
          PhotoMessage = "Photo saved.";
          PhotoIsDirty = false;
          row.MarkPhotoUploaded(true);
          await MarkPeopleDirtyAsync("Fast IDs photo");
          await LoadSelectedRowPhotoAsync();
        }
        else
        {
          row.MarkPhotoUploaded(false);
          // Reports the full-photo failure first, and the thumbnail failure only when the full
          // photo succeeded.
          PhotoMessage = !hdResult.Success ? hdResult.Message : faceResult.Message;
        }
      }
      catch (Exception ex)
      {
        row.MarkPhotoUploaded(false);
        PhotoMessage = ex.Message;
      }
      finally
      {
        PhotoIsSaving = false;
        RaisePhotoProperties();
      }
    }

    /// <summary>
    /// Saving needs a saved employee, an unsaved capture, no upload in progress, photo bytes and a
    /// message stream.
    /// </summary>
    private bool CanSavePhoto()
    {
      return HasPhotoTarget && PhotoIsDirty && !PhotoIsSaving && CameraVM?.PhotoBytes != null && messageStream != null;
    }

    private async System.Threading.Tasks.Task ClearPhotoCaptureAsync()
    {
      if (CameraVM == null)
      {
        return;
      }

      // Increasing the token makes any photo load still in progress drop its result, so it cannot
      // bring back the cleared photo.
      photoLoadToken++;
      await CameraVM.SetPhoto(null);
      PhotoIsDirty = false;
      PhotoMessage = null;
      RaisePhotoProperties();
    }

    private bool CanClearPhoto()
    {
      return !PhotoIsSaving && CameraVM?.PhotoBytes != null;
    }

    /// <summary>
    /// Takes a new token and the selected employee id before awaiting; a row without an id, or no
    /// image query, just clears the camera.
    /// </summary>
    private async System.Threading.Tasks.Task LoadSelectedRowPhotoAsync()
    {
      var currentLoad = ++photoLoadToken;
      var employeeId = SelectedRow?.EmployeeId;
      PhotoIsDirty = false;

      if (!employeeId.HasValue || employeeImageQuery == null)
      {
        await ClearPhotoCaptureAsync();
        return;
      }

      PhotoMessage = "Loading photo...";

      try
      {
        var result = await employeeImageQuery.GetFace(employeeId.Value);
        // The result is used only if no newer load or clear started and the same employee is still
        // selected.
        if (currentLoad != photoLoadToken || SelectedRow?.EmployeeId != employeeId)
        {
          return;
        }

        if (result.Success && result.Result?.Length > 0)
        {
          await CameraVM.SetPhoto(result.Result);
          SelectedRow?.MarkPhotoUploaded(true);
          PhotoIsDirty = false;
          PhotoMessage = "Photo loaded.";
        }
        else
        {
          await CameraVM.SetPhoto(null);
          SelectedRow?.MarkPhotoMissing();
          PhotoMessage = "No photo yet.";
        }
      }
      catch (Exception ex)
      {
        // An error is shown only when this load is still the latest one.
        if (currentLoad == photoLoadToken)
        {
          await CameraVM.SetPhoto(null);
          SelectedRow?.MarkPhotoMissing();
          PhotoMessage = ex.Message;
        }
      }
      finally
      {
        if (currentLoad == photoLoadToken)
        {
          RaisePhotoProperties();
        }
      }
    }

    /// <summary>
    /// These values all come from the selected row, the photo switch and the saving and dirty
    /// flags, so they are raised together whenever any of them may change.
    /// </summary>
    private void RaisePhotoProperties()
    {
      OnPropertyChanged("HasPhotoTarget");
      OnPropertyChanged("ShowPhotoSection");
      OnPropertyChanged("PhotoControlsVisible");
      OnPropertyChanged("PhotoTargetMessage");
      SavePhotoCommand?.RaiseCanExecuteChanged();
      ClearPhotoCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Runs only when the intake query exists and the row has a date of birth plus passport or
    /// email. If readiness allows an upgrade and the row needs a Universal ID, the worker is
    /// upgraded automatically; otherwise a row that already has a worker id goes straight to host
    /// preflight.
    /// </summary>
    private async System.Threading.Tasks.Task LoadWorkerReadinessAsync(FastIdsRowVM row, int employeeId)
    {
      if (workerIntakeQuery == null || !HasWorkerPreflightInput(row))
      {
        return;
      }

      try
      {
        var readiness = await workerIntakeQuery.GetReadinessAsync(farmApp.Org.Code, employeeId);

        if (readiness.SuccessWithValue)
        {
          row.MarkWorkerReadiness(readiness.Value);

          if (row.RequiresUniversalId && CanAutoUpgradeWorker(readiness.Value))
          {
            await UpgradeWorkerAsync(row);
          }
          else if (row.WorkerId.HasValue)
          {
            await LoadHostPreflightAsync(row);
          }
        }
        else if (!string.IsNullOrWhiteSpace(readiness.Message))
        {
          row.MarkFailed(readiness.Message);
        }
      }
      catch (Exception ex)
      {
        row.MarkFailed(ex.Message);
      }
    }

    /// <summary>
    /// Same identity rule as GetReadiness: a date of birth plus a passport or an email.
    /// </summary>
    private static bool HasWorkerPreflightInput(FastIdsRowVM row)
    {
      return row.DateOfBirth.HasValue && (!string.IsNullOrWhiteSpace(row.PassportNumber) || !string.IsNullOrWhiteSpace(row.Email));
    }

    /// <summary>
    /// Needs a contractor and both names; a non-blank email must be valid only while email is
    /// included; Universal ID details are checked only when the employer's home database is this
    /// organisation.
    /// </summary>
    private bool CanCreate()
    {
      if (SelectedContractor == null || string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName))
      {
        return false;
      }

      if (IncludeEmail && !string.IsNullOrWhiteSpace(Email) && !IsValidEmail(Email))
      {
        return false;
      }

      if (!UniversalIdRequired)
      {
        return true;
      }

      return HasUniversalIdInput();
    }

    /// <summary>
    /// Checks rules in order: same passport, same email, same names and birth date, or same names
    /// under the same contractor. Entering " Ana " and "LEE" for contractor 5 matches an existing
    /// row Ana Lee under contractor 5 even without a birth date.
    /// </summary>
    private FastIdsRowVM FindCurrentBatchDuplicate()
    {
      var first = Normalize(FirstName);
      var last = Normalize(LastName);
      var emailValue = Normalize(Email);
      var passport = Normalize(PassportNumber);
      // The birth date counts only while it is included, but passport and email are compared from
      // the fields whatever their include switches say.
      var dob = IncludeDateOfBirth ? DateOfBirth?.Date : null;

      return rows.FirstOrDefault(row =>
      {
        // Blank values are skipped because Normalize turns them into the same empty text for every
        // row.
        if (!string.IsNullOrWhiteSpace(passport) && passport == Normalize(row.PassportNumber))
        {
          return true;
        }

        if (!string.IsNullOrWhiteSpace(emailValue) && emailValue == Normalize(row.Email))
        {
          return true;
        }

        if (dob.HasValue && first == Normalize(row.FirstName) && last == Normalize(row.LastName) && dob.Value == row.DateOfBirth?.Date)
        {
          return true;
        }

        return first == Normalize(row.FirstName) && last == Normalize(row.LastName) && SelectedContractor != null && row.ContractorId == SelectedContractor.Id;
      });
    }

    /// <summary>
    /// Matches on first and last name only, ignoring case and surrounding spaces. Matches under the
    /// selected contractor come first, then active employees, then higher employee ids.
    /// </summary>
    private async System.Threading.Tasks.Task<Yummy.Employees.EmployeeSummary> FindLocalEmployeeDuplicateAsync()
    {
      if (localEmployees == null)
      {
        localEmployees = (await employeeQuery.GetAllAsync()).ToList();
      }

      var first = Normalize(FirstName);
      var last = Normalize(LastName);
      if (string.IsNullOrWhiteSpace(first) || string.IsNullOrWhiteSpace(last))
      {
        return null;
      }

      var contractorId = SelectedContractor?.Id;
      var nameMatches = localEmployees
        .Where(e => Normalize(e.FirstName) == first && Normalize(e.LastName) == last)
        .OrderByDescending(e => contractorId != null && e.ContractorId == contractorId.Value)
        .ThenByDescending(e => e.IsActive)
        .ThenByDescending(e => e.EmployeeId)
        .ToList();

      // With the ordering above, a same-contractor match is always first when one exists, so both
      // lookups return the top match.
      return nameMatches.FirstOrDefault(e => contractorId != null && e.ContractorId == contractorId.Value)
        ?? nameMatches.FirstOrDefault();
    }

    /// <summary>
    /// Keeps the command for ContinueAnyway, fills the match panel from the row, and selects the
    /// matched row so its details and photo are shown.
    /// </summary>
    private void ShowCurrentBatchDuplicate(FastIdsRowVM duplicate, Talredex.Workplace.CreateFastIdLocalEmployeeCommand command)
    {
      pendingDuplicateCommand = command;
      pendingDuplicateContractorName = SelectedContractor?.ContractorName;
      DuplicateCandidate = duplicate;
      LocalDuplicateCandidate = null;
      DuplicateWarningTitle = "Current batch match";
      DuplicateWarningMessage = "This looks like someone already in the current Fast IDs list.";
      MatchRecordLabel = duplicate.EmployeeId == null ? "Current list" : $"Current list #{duplicate.EmployeeId.Value}";
      MatchFirstName = duplicate.FirstName;
      MatchLastName = duplicate.LastName;
      MatchKnownAs = duplicate.KnownAs;
      MatchDateOfBirth = FormatDate(duplicate.DateOfBirth);
      MatchEmail = duplicate.Email;
      MatchPassportNumber = duplicate.PassportNumber;
      DuplicateWarningVisible = true;
      SelectedRow = duplicate;
      Message = DuplicateWarningMessage;
    }

    /// <summary>
    /// Fetches the full record for the match panel; if that fails the names come from the summary
    /// and the birth date, email and passport stay empty.
    /// </summary>
    private async System.Threading.Tasks.Task ShowLocalDuplicateAsync(Yummy.Employees.EmployeeSummary duplicate, Talredex.Workplace.CreateFastIdLocalEmployeeCommand command)
    {
      pendingDuplicateCommand = command;
      pendingDuplicateContractorName = SelectedContractor?.ContractorName;

      OrgEmployeeDto details = null;
      try
      {
        details = await employeeQuery.GetEmployeeDto(duplicate.EmployeeId);
      }
      catch
      {
      }

      DuplicateCandidate = null;
      LocalDuplicateCandidate = duplicate;
      DuplicateWarningTitle = "Existing employee match";
      // The text changes depending on whether the existing employee belongs to the selected
      // contractor or another one on this farm.
      DuplicateWarningMessage = duplicate.ContractorId == SelectedContractor?.Id
        ? "An employee with this name already exists under this contractor. Check the existing record before creating another one."
        : "An employee with this name already exists on this farm. Check the existing record before creating another one.";
      MatchRecordLabel = $"Employee #{duplicate.EmployeeId}";
      MatchFirstName = details?.FirstName ?? duplicate.FirstName;
      MatchLastName = details?.LastName ?? duplicate.LastName;
      MatchKnownAs = details?.KnownAs ?? duplicate.KnownAs;
      MatchDateOfBirth = FormatDate(details?.DateOfBirth);
      MatchEmail = details?.Email;
      MatchPassportNumber = details?.PassportNumber;
      DuplicateWarningVisible = true;
      Message = DuplicateWarningMessage;
    }

    /// <summary>
    /// When the server's outcome lists host employee candidates, the best one by match score, then
    /// active, then highest id, is shown; without an outcome or a candidate only the message is
    /// shown.
    /// </summary>
    private void HandleServerProblem(Talredex.CommandResult result, FastIdsRowVM row)
    {
      var outcome = result.GetWorkerIntakeOutcome();
      if (outcome == null)
      {
        Message = result.Message;
        return;
      }

      var candidate = outcome.HostEmployeeCandidates
        .OrderByDescending(c => c.MatchScore)
        .ThenByDescending(c => c.IsActive)
        .ThenByDescending(c => c.EmployeeId)
        .FirstOrDefault();

      if (candidate == null)
      {
        Message = outcome.Message;
        return;
      }

      // The failed row is removed and its values are put back into the entry fields, so the
      // operator can review and use ContinueAnyway to resend the same command.
      pendingDuplicateCommand = row.Command;
      pendingDuplicateContractorName = row.ContractorName;
      rows.Remove(row);
      if (SelectedRow == row)
      {
        SelectedRow = null;
      }

      DuplicateCandidate = null;
      LocalDuplicateCandidate = null;
      DuplicateWarningTitle = "Existing employee match";
      DuplicateWarningMessage = outcome.Message;
      MatchRecordLabel = $"Employee #{candidate.EmployeeId}";
      MatchFirstName = candidate.FirstName;
      MatchLastName = candidate.LastName;
      MatchKnownAs = candidate.KnownAs;
      MatchDateOfBirth = FormatDate(candidate.DateOfBirth);
      MatchEmail = candidate.Email;
      MatchPassportNumber = candidate.PassportNumber;
      FirstName = row.FirstName;
      LastName = row.LastName;
      KnownAs = row.KnownAs;
      DateOfBirth = row.DateOfBirth;
      Email = row.Email;
      PassportNumber = row.PassportNumber;
      DuplicateWarningVisible = true;
      Message = outcome.Message;
    }

    /// <summary>
    /// Both branches return the same readiness code; only the message changes, depending on whether
    /// the command carries a date of birth plus a passport or email.
    /// </summary>
    private static (Yummy.Employees.FastIdReadinessCode Code, string Message) GetReadiness(Talredex.Workplace.CreateFastIdLocalEmployeeCommand command)
    {
      if (command.DateOfBirth.HasValue && (!string.IsNullOrWhiteSpace(command.PassportNumber) || !string.IsNullOrWhiteSpace(command.Email)))
      {
        return (Yummy.Employees.FastIdReadinessCode.TemporaryIdentity, "Local ID is ready. Identity details were captured for a future Universal ID.");
      }

      return (Yummy.Employees.FastIdReadinessCode.TemporaryIdentity, "Local farm ID is ready. Add DOB plus passport or email later to prepare for a Universal ID.");
    }

    /// <summary>
    /// Resets employer state first, then handles three cases: no contractor, a contractor without
    /// an employer id, which is local only, and one with an employer, whose details and host farms
    /// are loaded.
    /// </summary>
    private async System.Threading.Tasks.Task LoadEmployerContextAsync(Contractor contractor)
    {
      ClearHostOptions();
      IsEmployerContractor = contractor?.EmployerId.HasValue == true;
      IsEmployerHomeDb = false;
      SelectedEmployerName = null;
      EmployerPolicyMessage = null;

      if (contractor == null)
      {
        EmployerPolicyMessage = "Choose an employer or contractor to begin.";
        return;
      }

      if (!IsEmployerContractor)
      {
        RestoreFieldDefaults();
        EmployerPolicyMessage = "Local farm ID only.";
        return;
      }

      RestoreFieldDefaults();
      IsLoadingEmployerContext = true;

      try
      {
        var employer = await GetEmployerAsync(contractor.EmployerId.Value);
        // Drops the result when another contractor was selected during the await, so an older load
        // cannot overwrite newer state.
        if (SelectedContractor != contractor)
        {
          return;
        }

        SelectedEmployerName = employer?.Name ?? contractor.ContractorName;
        // The employer's home database is compared with this organisation's code without regard to
        // case; that match alone turns on the Universal ID requirement.
        IsEmployerHomeDb = employer != null && string.Equals(employer.HomeDb, farmApp.Org.Code, StringComparison.OrdinalIgnoreCase);
        await LoadHostOptionsAsync(contractor.EmployerId.Value);

        if (IsEmployerHomeDb)
        {
          EmployerPolicyMessage = $"Universal ID details required for {SelectedEmployerName}. Enter DOB plus passport or email before creating.";
        }
        else
        {
          EmployerPolicyMessage = $"These employees are managed by {SelectedEmployerName?.Trim()}. They should be doing this job in their database. If you must add them now, please include DoB, Passport and or Email so we can match them later.";
        }
      }
      catch
      {
        // On failure IsEmployerHomeDb stays false, so creation goes ahead without the Universal ID
        // requirement and the message warns that the rules may be incomplete.
        SelectedEmployerName = contractor.ContractorName;
        EmployerPolicyMessage = $"Could not load employer details for {contractor.ContractorName}. Worker identity rules may be incomplete.";
      }
      finally
      {
        // Runs on every path after the employer was looked up, including the stale return, so the
        // loading flag and the Create button state are always reset.
        IsLoadingEmployerContext = false;
        CreateCommand.RaiseCanExecuteChanged();
        RaiseHostOptionProperties();
      }
    }

    /// <summary>
    /// Ignores the links when the query failed or the contractor's employer changed during the
    /// await. Only links in effect today are shown, with this farm sorted last because false orders
    /// before true, and others by code.
    /// </summary>
    private async System.Threading.Tasks.Task LoadHostOptionsAsync(int employerId)
    {
      var links = await workerQuery.GetEmployerOrgsAsync(new[] { employerId });
      if (links.FailedOrNull || SelectedContractor?.EmployerId != employerId)
      {
        return;
      }

      ClearHostOptions();
      var today = DateTime.Today;
      foreach (var link in links.Value
        .Where(a => a.IsEffectiveOn(today))
        .OrderBy(a => string.Equals(a.OrgCode, farmApp.Org.Code, StringComparison.OrdinalIgnoreCase))
        .ThenBy(a => a.OrgCode))
      {
        var isCurrentOrg = string.Equals(link.OrgCode, farmApp.Org.Code, StringComparison.OrdinalIgnoreCase);
        // The current farm is listed but not available, with a "current farm" note, so it cannot
        // be picked as a host; each option calls SaveSelectedHosts when its selection changes.
        hostOptions.Add(new FastIdsHostOptionVM(
          link.OrgCode,
          link.EmployerName,
          !isCurrentOrg,
          isCurrentOrg ? "current farm" : null,
          SaveSelectedHosts));
      }
      RestoreSelectedHosts(employerId);
      RaiseHostOptionProperties();
    }

    private void ClearHostOptions()
    {
      hostOptions.Clear();
      RaiseHostOptionProperties();
    }

    private void RaiseHostOptionProperties()
    {
      OnPropertyChanged("HasHostOptions");
      OnPropertyChanged("ShowHostsPanel");
      OnPropertyChanged("HostSelectionEnabled");
      OnPropertyChanged("HostSelectionMessage");
    }

    /// <summary>
    /// Answers from the cache when it can; otherwise queries the employer and caches it if it was
    /// found.
    /// </summary>
    private async System.Threading.Tasks.Task<Talredex.Worker.Employer> GetEmployerAsync(int employerId)
    {
      if (employerCache.TryGetValue(employerId, out var cached))
      {
        return cached;
      }

      var result = await workerQuery.GetEmployers(new[] { employerId });
      var employer = result.Value?.FirstOrDefault(a => a.EmployerId == employerId);

      if (employer != null)
      {
        employerCache[employerId] = employer;
      }

      return employer;
    }

    /// <summary>
    /// Follows the same order as CanCreate and gives the first reason that blocks creation, or null
    /// when nothing does.
    /// </summary>
    private string GetCreateBlockMessage()
    {
      if (SelectedContractor == null)
      {
        return "Choose an employer.";
      }

      if (string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName))
      {
        return "Enter first and last name.";
      }

      if (IncludeEmail && !string.IsNullOrWhiteSpace(Email) && !IsValidEmail(Email))
      {
        return "Enter a valid email address, or clear the email field.";
      }

      if (UniversalIdRequired)
      {
        return "Universal ID details required here. Enter DOB plus passport or email.";
      }

      return null;
    }

    /// <summary>
    /// A value counts only while its include switch is on. A typed passport with IncludePassport
    /// off, no email and a birth date returns false.
    /// </summary>
    private bool HasUniversalIdInput()
    {
      var hasDob = IncludeDateOfBirth && DateOfBirth != null;
      var hasReference = (IncludePassport && !string.IsNullOrWhiteSpace(PassportNumber))
        || (IncludeEmail && !string.IsNullOrWhiteSpace(Email));

      return hasDob && hasReference;    
    }

    /// <summary>
    /// Builds a print plan from the row's state and stops with the plan's message when printing is
    /// not allowed. With photos switched on, a row without a stored face image is not printed.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> PrintRowAsync(FastIdsRowVM row)
    {
      var plan = IdCardPrintPlanner.Plan(new IdCardPrintPlanningContext
      {
        HasEmployeeId = row.EmployeeId.HasValue,
        HasWorkerId = row.WorkerId.HasValue,
        ContractorHasEmployerId = row.RequiresUniversalId || row.WorkerId.HasValue,
        IsEmployerHomeDb = row.RequiresUniversalId,
        HostPlacementsComplete = row.HostPlacementsCompleteForPrint,
        AllowTemporaryLocalEmployeeIdForNonHomeEmployer = true
      });

      if (!plan.IsAllowed)
      {
        Message = plan.Message;
        return false;
      }

      var options = Yummy.Employees.EmployeeCardPrintOptionsVM.GetCardPrintOptions(farmApp.LocalConfig, row.ContractorName, row.RecruiterName, farmApp.Org.Name);
      // Worker farm ids are fetched only for rows with a worker id.
      var farmIds = row.WorkerId.HasValue ? (await employeeQuery.GetWorkerFarms(row.WorkerId.Value)).ToList() : null;
      var image = await LoadIdCardImageAsync(row.EmployeeId.Value);

      if (image == null)
      {
        if (IncludePhoto)
        {
          row.MarkPhotoMissing();
          Message = $"Add/save a photo before printing {row.DisplayName}.";
          return false;
        }
      }
      else
      {
        row.MarkPhotoUploaded(true);
      }

      var card = new Yummy.Employees.EmployeeCardVM(row.EmployeeId.Value, row.WorkerId, row.FirstName, row.LastName, row.KnownAs, options.contractorName, options.recruiterName, options.farmName, image, row.PassportNumber, options.employerName, farmIds);
      // Any layout other than FoldableA4 prints as HardPortrait, and the encoding chosen by the
      // plan is passed to the WPF style.
      var style = IdCardPrintPlanner.ToWpfStyle(SelectedPrintLayout == IdCardLayout.FoldableA4 ? IdCardLayout.FoldableA4 : IdCardLayout.HardPortrait, plan.Encoding.Value);
      await IdCardTool.Print(card, style, farmApp, false);
      return true;
    }

    /// <summary>
    /// Returns null when there is no image query, no stored image or any error, so the caller
    /// decides whether a missing photo blocks printing.
    /// </summary>
    private async System.Threading.Tasks.Task<BitmapImage> LoadIdCardImageAsync(int employeeId)
    {
      if (employeeImageQuery == null)
      {
        return null;
      }

      try
      {
        var result = await employeeImageQuery.GetFace(employeeId);
        if (result.Success && result.Result?.Length > 0)
        {
          var image = ImageTool.MakeBitmap(result.Result);
          // Freezing makes the WPF bitmap read-only so it can be used from threads other than the
          // one that created it.
          image.Freeze();
          return image;
        }
      }
      catch
      {
      }

      return null;
    }

    /// <summary>
    /// Does nothing for unsaved rows. The row's own choice is sent as CreateAnyway, and the upgrade
    /// counts as done only when the post succeeds and returns an outcome, after which host
    /// preflight runs.
    /// </summary>
    private async System.Threading.Tasks.Task UpgradeWorkerAsync(FastIdsRowVM row)
    {
      if (row?.EmployeeId == null)
      {
        return;
      }

      row.MarkWorkerSaving();

      var result = await commander.Post(new Talredex.Worker.UpgradeToWorkerCommand(
        Guid.NewGuid(),
        row.EmployeeId.Value,
        CreateAnyway: row.ShouldCreateWorkerAnyway));
      var outcome = result.GetWorkerIntakeOutcome();

      if (result.Success && outcome != null)
      {
        row.MarkWorkerOutcome(outcome);
        Message = outcome.Message;
        await LoadHostPreflightAsync(row);
      }
      else
      {
        row.MarkFailed(outcome?.Message ?? result.Message);
        Message = outcome?.Message ?? result.Message;
      }
    }

    /// <summary>
    /// True when readiness offers either upgrade action, with or without new identity details.
    /// </summary>
    private static bool CanAutoUpgradeWorker(Talredex.Worker.WorkerIntakeReadiness readiness)
    {
      return readiness.NextActions.Contains(Talredex.Worker.WorkerIntakeNextActionCode.UpgradeToWorker)
        || readiness.NextActions.Contains(Talredex.Worker.WorkerIntakeNextActionCode.UpgradeToWorkerWithNewIdentityDetails);
    }

    /// <summary>
    /// Only available, selected options count, and codes differing only in case are listed once.
    /// </summary>
    private string[] GetSelectedHostOrgCodes()
    {
      return HostOptions
        .Where(a => a.IsAvailable && a.IsSelected)
        .Select(a => a.OrgCode)
        .Distinct(StringComparer.OrdinalIgnoreCase)
        .ToArray();
    }

    /// <summary>
    /// Needs a saved employee, a worker id and at least one host placement. Placements are checked
    /// one at a time, and a failure on one is recorded on it without stopping the rest.
    /// </summary>
    private async System.Threading.Tasks.Task LoadHostPreflightAsync(FastIdsRowVM row)
    {
      if (workerIntakeQuery == null || row?.EmployeeId == null || row.WorkerId == null || !row.HasHostPlacements)
      {
        return;
      }

      row.MarkHostPreflightStarted();

      foreach (var placement in row.HostPlacements)
      {
        try
        {
          var readiness = await workerIntakeQuery.GetReadinessAsync(farmApp.Org.Code, row.EmployeeId.Value, placement.OrgCode);
          if (readiness.SuccessWithValue)
          {
            ZensaRix.People.Employees.WorkerHostPlacementResolution resolution = ZensaRix.People.Employees.WorkerHostPlacementResolution.FromReadiness(readiness.Value);
            // When the first readiness check names a host contractor, a second check for that
            // contractor refines the resolution; if it fails the first resolution is kept.
            if (resolution.HostContractorId.HasValue)
            {
              var hostReadiness = await workerIntakeQuery.GetReadinessAsync(farmApp.Org.Code, row.EmployeeId.Value, placement.OrgCode, resolution.HostContractorId.Value);
              if (hostReadiness.SuccessWithValue)
              {
                resolution = ZensaRix.People.Employees.WorkerHostPlacementResolution.FromReadiness(hostReadiness.Value, resolution.HostContractorId);
              }
            }

            placement.MarkReadiness(resolution);
            System.Nullable<FastIdsHostPlacementAction> automaticAction = GetAutomaticHostPlacementAction(row, placement);
            if (automaticAction.HasValue)
            {
              await PlaceOnHostAsync(row, placement, automaticAction.Value);
            }
          }
          else
          {
            placement.MarkFailed(readiness.Message);
          }
        }
        catch (Exception ex)
        {
          placement.MarkFailed(ex.Message);
        }

        row.RefreshHostPlacementStatus();
      }

      row.MarkHostPreflightComplete();
    }

    /// <summary>
    /// Returns an action only with a worker id, a host contractor and a single usable contractor,
    /// and never while a retry is possible. No host match or a clean single match gives AddToHost;
    /// a single candidate gives AddEmployment when it has the same worker id, or has no worker id
    /// and a match score of at least 0.60.
    /// </summary>
    private static System.Nullable<FastIdsHostPlacementAction> GetAutomaticHostPlacementAction(FastIdsRowVM row, FastIdsHostPlacementVM placement)
    {
      ZensaRix.People.Employees.WorkerHostPlacementResolution resolution = placement?.Resolution;
      if (row?.WorkerId.HasValue != true || resolution?.HostContractorId.HasValue != true || !resolution.HasSingleUsableContractor)
      {
        return null;
      }

      if (resolution.CanRetry)
      {
        return null;
      }

      if (resolution.IsNoHostEmployeeMatch)
      {
        return FastIdsHostPlacementAction.AddToHost;
      }

      if (resolution.CanLinkHostEmployee && resolution.IsCleanSingleHostEmployeeMatch)
      {
        return FastIdsHostPlacementAction.AddToHost;
      }

      if (resolution.CanCreateHostEmploymentRecord && resolution.HasSingleHostEmployeeCandidate)
      {
        var candidate = resolution.Candidate;
        // A candidate tied to a different worker is left for the operator. With no worker id, a
        // score of 0.75 gives AddEmployment and 0.55 gives no action.
        if (candidate.WorkerId.HasValue && candidate.WorkerId.Value != row.WorkerId.Value)
        {
          return null;
        }

        return candidate.WorkerId == row.WorkerId || candidate.MatchScore >= 0.60m
          ? FastIdsHostPlacementAction.AddEmployment
          : null;
      }

      return null;
    }

    /// <summary>
    /// Does nothing unless the row has an employee, a worker and an employer, and the placement has
    /// a host contractor. The action chosen decides which flags go in the PlaceEmployeeOnHost
    /// command.
    /// </summary>
    private async System.Threading.Tasks.Task PlaceOnHostAsync(FastIdsRowVM row, FastIdsHostPlacementVM placement, FastIdsHostPlacementAction action)
    {
      if (row?.EmployeeId == null || row.WorkerId == null || placement?.Resolution?.HostContractorId == null || row.EmployerId == null)
      {
        return;
      }

      ZensaRix.People.Employees.WorkerHostPlacementResolution resolution = placement.Resolution;
      bool confirmedEmploymentAction = action == FastIdsHostPlacementAction.AddEmployment;
      bool createHostEmploymentRecord = action == FastIdsHostPlacementAction.AddAsNewEmployee;
      bool updateSameWorkerHostEmployee = confirmedEmploymentAction && resolution.CanUpdateSameWorkerHostEmployee;
      bool replaceWorkerHostEmployee = confirmedEmploymentAction && resolution.CanUpdateSameWorkerHostEmployee;

      // Status text while the post runs: one each for AddEmployment and AddAsNewEmployee, and a
      // general text for the others.
      placement.MarkWorking(action == FastIdsHostPlacementAction.AddEmployment
        ? "Adding employment..."
        : action == FastIdsHostPlacementAction.AddAsNewEmployee
          ? "Adding new employee..."
          : "Adding to host...");
      row.RefreshHostPlacementStatus();

      var result = await commander.Post(new Talredex.Worker.PlaceEmployeeOnHost(
        Guid.NewGuid(),
        farmApp.Org.Code,
        placement.OrgCode,
        resolution.HostContractorId.Value,
        row.EmployerId.Value,
        row.EmployeeId.Value,
        row.WorkerId.Value,
        false,
        confirmedEmploymentAction,
        createHostEmploymentRecord,
        updateSameWorkerHostEmployee,
        replaceWorkerHostEmployee));

      var outcome = result.GetWorkerIntakeOutcome();
      // An outcome updates the placement even when the post failed; a success with no outcome is
      // shown as failed so the operator reloads to confirm.
      if (outcome != null)
      {
        placement.MarkOutcome(ZensaRix.People.Employees.WorkerHostPlacementResolution.FromOutcome(placement.OrgCode, resolution.HostContractorId.Value, outcome));
        Message = outcome.Message;
      }
      else if (result.Success)
      {
        placement.MarkFailed("Added, but no placement details were returned. Reload to confirm.");
        Message = result.Message;
      }
      else
      {
        placement.MarkFailed(result.Message);
        Message = result.Message;
      }

      row.RefreshHostPlacementStatus();
    }

    /// <summary>
    /// Selects the matched row from the current list so its details and photo can be checked.
    /// </summary>
    private void ExecuteSelectDuplicate()
    {
      if (DuplicateCandidate != null)
      {
        SelectedRow = DuplicateCandidate;
      }
    }

    private void ClearEntry()
    {
      ClearPersonFields();
      ClearDuplicateWarning();
      Message = null;
    }

    /// <summary>
    /// Removes the pending command as well as the panel text, so ContinueAnyway cannot resend a
    /// command after the warning is gone.
    /// </summary>
    private void ClearDuplicateWarning()
    {
      DuplicateWarningVisible = false;
      DuplicateCandidate = null;
      LocalDuplicateCandidate = null;
      pendingDuplicateCommand = null;
      pendingDuplicateContractorName = null;
      DuplicateWarningTitle = null;
      DuplicateWarningMessage = null;
      MatchRecordLabel = null;
      MatchFirstName = null;
      MatchLastName = null;
      MatchKnownAs = null;
      MatchDateOfBirth = null;
      MatchEmail = null;
      MatchPassportNumber = null;
    }

    /// <summary>
    /// Setting these to empty text also refreshes Create, which stays disabled until names are
    /// entered again.
    /// </summary>
    private void ClearPersonFields()
    {
      FirstName = "";
      LastName = "";
      KnownAs = "";
      DateOfBirth = null;
      Email = "";
      PassportNumber = "";
    }

    /// <summary>
    /// Safe to call more than once; only the first call disposes the subscription and the camera.
    /// </summary>
    public void Dispose()
    {
      if (isDisposed)
      {
        return;
      }

      isDisposed = true;
      photoTakenSubscription?.Dispose();
      CameraVM?.Dispose();
    }

    /// <summary>
    /// Blank input becomes null so optional values are left out of the command instead of sent as
    /// whitespace.
    /// </summary>
    private static string Clean(string value)
    {
      return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
    }

    private static string CleanEmail(string value)
    {
      return string.IsNullOrWhiteSpace(value) ? null : value.Trim().ToLowerInvariant();
    }

    private static string CleanIdentityValue(string value)
    {
      return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
    }

    /// <summary>
    /// Used only for comparing: blank becomes empty text, other values are trimmed and lowercased,
    /// so " Ana" and "ana" are equal.
    /// </summary>
    private static string Normalize(string value)
    {
      return string.IsNullOrWhiteSpace(value) ? "" : value.Trim().ToLowerInvariant();
    }

    private static bool IsValidEmail(string value)
    {
      if (string.IsNullOrWhiteSpace(value))
      {
        return true;
      }

      try
      {
        var address = new MailAddress(value.Trim());
        return string.Equals(address.Address, value.Trim(), StringComparison.OrdinalIgnoreCase);
      }
      catch
      {
        return false;
      }
    }
    /// <summary>
    /// Returns empty text for a missing date, otherwise the year-month-day form used in the match
    /// panel.
    /// </summary>
    private static string FormatDate(DateTime? value)
    {
      return value == null ? "" : value.Value.ToString("yyyy-MM-dd");
    }
  }
}
