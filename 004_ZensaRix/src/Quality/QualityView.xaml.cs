/*
 * Shows pick-tray quality checks returned for the day before today, with per-class counts and a
 * photo of the selected tray. Navigating to the view starts RunQuery, which empties the list,
 * fetches the checks, adds them newest first and recounts the classes. The pickTrays collection is
 * shared by the query and the PickTrays view, and the view's current item drives the photo
 * download. The cancel field ties each download to the latest selection, so a slower earlier
 * download never replaces a newer photo.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.UI;
using ZensaRix.Utils;

namespace ZensaRix.Quality;

/// <summary>
/// Interaction logic for QualityView.xaml
/// </summary>
public partial class QualityView : UserControl
{
    public QualityView()
    {
        InitializeComponent();
    }
}

public class QualityViewModel : NavigationViewModelBase
{
    private readonly IAppConfig appConfig;
    private readonly FarmAppSettings farmApp;
    private readonly deepberry.QualityWebQuery qualityQuery;
    /// <summary>
    /// Backing list for the PickTrays view; RunQuery and updateStats work on it directly, and the
    /// view follows its changes.
    /// </summary>
    private ObservableCollection<deepberry.PickTrays.PickTrayCheck> pickTrays;
    private bool isWorking;
    private string? message;
    private System.Windows.Media.Imaging.BitmapImage? selectedPhoto;

    /// <summary>
    /// Only the injecting constructor creates pickTrays, PickTrays and the export command; this one
    /// leaves them null.
    /// </summary>
    public QualityViewModel() { }

    public QualityViewModel(IAppConfig appConfig,
        FarmAppSettings farmApp,
        deepberry.QualityWebQuery qualityQuery)
    {
        this.appConfig = appConfig;
        this.farmApp = farmApp;
        this.qualityQuery = qualityQuery;
        ExportWeeklyReportCommand = new(ExecuteExportWeekly, CanExecuteExport);
        pickTrays = new();
        PickTrays = new(pickTrays);
        // Selecting a row in the view starts that tray's photo download.
        PickTrays.CurrentChanged += PickTrays_CurrentChanged;
    }


    #region Public Props


    /// <summary>
    /// The four counts are null until updateStats first runs; from then on each holds a count, zero
    /// when the list is empty.
    /// </summary>
    public int? ErrorCount { get; private set; }

    public int? UnknownCount { get; private set; }

    public int? PassCount { get; private set; }

    public int? UnderripeCount { get; private set; }

    public ListCollectionView PickTrays { get; private set; }

    public bool IsWorking
    {
        get => isWorking;
        set { isWorking = value; RaisePropertyChanged(nameof(IsWorking)); }
    }

    public string? Message
    {
        get => message;
        set { message = value; RaisePropertyChanged(nameof(Message)); }
    }

    public System.Windows.Media.Imaging.BitmapImage? SelectedPhoto
    {
        get => selectedPhoto;
        set { selectedPhoto = value; RaisePropertyChanged(nameof(SelectedPhoto)); }
    }

    #endregion Public Props

    #region Commands

    public DelegateCommand ExportWeeklyReportCommand { get; private set; }

    private void ExecuteExportWeekly()
    {
    }

    private bool CanExecuteExport() => true;

    #endregion Commands

    #region Overrides  NavigationViewModel

    public override async void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        RunQuery();
    }

    private async void RunQuery()
    {
        // The list is cleared before the await so old rows and counts disappear while loading; the
        // first updateStats then sets every count to zero.
        pickTrays.Clear();
        IsWorking = true;
        updateStats();
        raise();
        await loadLists();
        try
        {
            var results = await qualityQuery.GetPickTrayChecks(farmApp.Org.Code, DateTime.Today.AddDays(-1));
            if (results is not null)
            {
                // Sorting on TakenAt descending puts the most recent check at the top of the view.
                foreach (var item in results.OrderByDescending(a => a.TakenAt))
                {
                    pickTrays.Add(item);
                }
            }
            else Message = "error loading records";
        } catch (Exception)
        {
            // ignore
        }
        updateStats();
        IsWorking = false;
        raise();
    }

    #endregion Overrides  NavigationViewModel

    #region Privates

    private async Task loadLists() { }

    private int? readPreference()
        => appConfig.GetInt32("agronomySelectedLocation" + farmApp.Org.Code);

    private void savePreferences(int? setting)
    {
    }

    private void updateStats()
    {
        // Each class name is lower-cased before comparing, so trays marked "Pass", "pass" and
        // "Error" give PassCount 2, ErrorCount 1 and zero for the others; a class outside these
        // four is counted in none.
        ErrorCount = pickTrays.Count(a => a.ClassAssigned.ToLower() == "error");
        UnknownCount = pickTrays.Count(a => a.ClassAssigned.ToLower() == "unknown");
        PassCount = pickTrays.Count(a => a.ClassAssigned.ToLower() == "pass");
        UnderripeCount = pickTrays.Count(a => a.ClassAssigned.ToLower() == "underripe");
        RaisePropertyChanged(nameof(ErrorCount));
        RaisePropertyChanged(nameof(UnknownCount));
        RaisePropertyChanged(nameof(PassCount));
        RaisePropertyChanged(nameof(UnderripeCount));
    }

    private void raise()
    {
        this.ExportWeeklyReportCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Source for the photo request in flight; null when none is pending.
    /// </summary>
    private CancellationTokenSource? cancel;
    private async void PickTrays_CurrentChanged(object? sender, EventArgs e)
    {
        // Cancels the previous tray's download before this one starts.
        if (cancel is not null) cancel.Cancel();
        var tray = PickTrays.CurrentItem as deepberry.PickTrays.PickTrayCheck;
        if (tray == default) return;
        // SelectedPhoto is set to null before its stream is disposed, so the view drops the image
        // before the data behind it goes away.
        if (SelectedPhoto is not null)
        {
            var str = SelectedPhoto.StreamSource;
            SelectedPhoto = null;
            str.Dispose();
        }
        Message = "loading photo...";
        cancel = new();
        // mine marks this request. If another selection replaces cancel during the await, this
        // call returns without touching the photo or message: select A then B, and when A's
        // download ends cancel holds B's source, so A stops here.
        var mine = cancel;
        byte[]? photobytes = null;
        try
        {
            photobytes = await qualityQuery.GetTrayPhoto(farmApp.Org.Code, tray.PhotoUrl, cancel.Token);
        } catch (Exception)
        {
            Message = "error loading photo";
        }
        if (cancel != mine) return;
        cancel = default;
        if (photobytes is not null)
        {
            var bitmap = ImageTool.MakeBitmap(photobytes);
            // Freezing makes the bitmap read-only so it can be shown from any thread.
            bitmap.Freeze();
            SelectedPhoto = bitmap;
        }
        Message = null;
    }


    #endregion Privates
}
