/*
 * Coordinates a set of child pages for one work date. Selecting a page, or running LoadCommand,
 * loads the current page: a page implementing ILoadByDate gets RunQuery with the chosen date, and
 * any other page gets OnNavigatedTo. While a load runs, isLoading disables the previous-day,
 * next-day and load commands. A failure is shown in Message for about two seconds. Changing
 * WorkDate by itself reloads nothing here.
 */
using Prism.Commands;
using Yummy.Client.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;

namespace ZensaRix.Performance;

/// <summary>
/// パフォーマンス実績概要
/// </summary>
public class PerformanceOverViewModel: NavigationViewModelBase, IDisposable
{
    /// <summary>
    /// 対象となる作業日
    /// </summary>
    private DateTime workDate;
    /// <summary>
    /// 子画面一覧
    /// </summary>
    private readonly ObservableCollection<INavigationAware> pages;

    /// <summary>
    /// Sets only the date and an empty page list; the commands and PagesCV are created only by the
    /// constructor that takes pages.
    /// </summary>
    public PerformanceOverViewModel()
    {
        this.workDate = DateTime.Today;
        pages = new ObservableCollection<INavigationAware>();
    }
    public PerformanceOverViewModel(IEnumerable<INavigationAware> pages)
    {
        this.PreviousDayCommand = new DelegateCommand(ExecutePreviousDay, CanExecuteLoad);
        this.NextDayCommand = new DelegateCommand(ExecuteNextDay, CanExecuteLoad);
        this.LoadCommand = new DelegateCommand(ExecuteLoad, CanExecuteLoad);
        this.workDate = DateTime.Today;
        this.pages = new ObservableCollection<INavigationAware>(pages);
        this.PagesCV = new ListCollectionView(this.pages);
        // Switching the current page is what triggers a load, through PagesCV_CurrentChanged.
        this.PagesCV.CurrentChanged += PagesCV_CurrentChanged;
    }

    private async void PagesCV_CurrentChanged(object? sender, EventArgs e)
    {
        // ILoadByDate is tested first, so a page implementing both interfaces is queried by date
        // rather than just navigated to.
        if (this.PagesCV.CurrentItem is ILoadByDate ci)
        {
            await RunQueryOnSingleSheet(ci);
        }
        else if (this.PagesCV.CurrentItem is INavigationAware ni)
        {
            await RunQueryOnSingleSheet(ni);
        }
    }

    /// <summary>
    /// 対象となる作業日
    /// </summary>
    public DateTime WorkDate
    {
        get { return workDate; }
        set { workDate = value; OnPropertyChanged(); }
    }
    /// <summary>
    /// タブは各画面
    /// pages は子画面群 ListCollectionView
    /// </summary>
    public ListCollectionView PagesCV { get; private set; }
    /// <summary>
    /// 処理中など、子画面に通知
    /// </summary>
    public string? Message
    {
        get { return message; }
        set { message = value; OnPropertyChanged(); }
    }

    #region 画面対応
    public DelegateCommand PreviousDayCommand { get; private set; }
    public DelegateCommand NextDayCommand { get; private set; }
    public DelegateCommand LoadCommand { get; private set; }

    void ExecutePreviousDay()
    {
        this.WorkDate = workDate.AddDays(-1);
    }
    void ExecuteNextDay()
    {
        // The next-day step only advances while the date is before today: from yesterday it moves
        // to today, and from today it stays put.
        if (workDate < DateTime.Today)
        {
            this.WorkDate = workDate.AddDays(1);
        }
    }
    async void ExecuteLoad()
    {
        if (this.PagesCV.CurrentItem is ILoadByDate ci)
        {
            await RunQueryOnSingleSheet(ci)!;
        }
        else if (this.PagesCV.CurrentItem is INavigationAware ni)
        {
            await RunQueryOnSingleSheet(ni)!;
        }
    }
    bool CanExecuteLoad()
    {
        return !isLoading;
    }

    /// <summary>
    /// 処理状態
    /// </summary>
    bool isLoading = false;
    /// <summary>
    /// 画面更新処理
    /// </summary>
    /// <param name="sheet"></param>
    /// <returns></returns>
    public async Task RunQueryOnSingleSheet(INavigationAware sheet)
    {
        // raise makes anything bound to the three commands re-query CanExecuteLoad, which now
        // returns false until the load ends.
        this.isLoading = true;
        raise();

        try
        {
            sheet.OnNavigatedTo();
        }
        catch (Exception ex)
        {
            this.Message = $"Error loading page: {ex.Message}";
            // isLoading stays true during this two-second delay, so the commands stay disabled
            // until the message is cleared.
            await Task.Delay(2000);
            this.Message = null;
        }
        this.isLoading = false;
        raise();
    }
    public async Task RunQueryOnSingleSheet(ILoadByDate sheet)
    {
        this.isLoading = true;
        raise();

        try
        {
            // Date strips any time part, so the page always receives midnight of the chosen day.
            Task sheetTask = sheet.RunQuery(this.workDate.Date);
            await sheetTask;
        }
        catch (Exception ex)
        {
            this.Message = $"Error loading page: {ex.Message}";
            await Task.Delay(2000);
            this.Message = null;
        }

        // ボタン押下不可を解除
        this.isLoading = false;
        raise();
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // On first arrival the first page becomes current, which raises CurrentChanged and loads
        // it; with no pages, CurrentItem stays null.
        if (this.PagesCV.CurrentItem == null)
        {
            this.PagesCV.MoveCurrentToFirst();
        }
    }

    private void raise()
    {
        this.PreviousDayCommand.RaiseCanExecuteChanged();
        this.NextDayCommand.RaiseCanExecuteChanged();
        this.LoadCommand.RaiseCanExecuteChanged();
    }
    #endregion

    private bool isDisposed;
    private string? message;

    public void Dispose()
    {
        if (this.isDisposed)
            return;
        this.isDisposed = true;
        if (this.PagesCV != null)
        {
            this.PagesCV.CurrentChanged -= PagesCV_CurrentChanged;
        }
        // Dispose runs only once. Pages are copied to an array before each disposable one is
        // disposed.
        foreach (IDisposable dis in this.pages.OfType<IDisposable>().ToArray())
        {
            dis.Dispose();
        }
    }
}
