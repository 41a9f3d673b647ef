/*
 * Lets the user step backward and forward through seasons, starting at the season that contains
 * today. The constructor sets which month a season starts in, January by default. Moving forward
 * stops at the current season, and while IsWorking is true neither command can run.
 */
namespace ZensaRix.CommonViews;

public class SeasonNavigatorViewModel : Yummy.Types.BindableBase
{
 private readonly int seasonStartMonth;
 private readonly Yummy.Types.YummySeason thisSeason;
 private readonly Yummy.Types.YummyYear thisYear;
 private Yummy.Types.YummySeason season;
 private bool isWorking;


    public SeasonNavigatorViewModel()
    {   
 seasonStartMonth = 1;

thisYear = new(DateTime.Now.Year);
 // Fixed at construction; it is the upper bound for moving forward.
 thisSeason = Yummy.Types.YummySeason.FromDate(DateTime.Today, seasonStartMonth);
 season = Yummy.Types.YummySeason.FromDate(DateTime.Today, seasonStartMonth);
 PreviousSeasonCommand = new Prism.Commands.DelegateCommand(ExecutePreviousSeason, CanExecutePrevious);
 NextSeasonCommand = new Prism.Commands.DelegateCommand(ExecuteNextSeason, CanExecuteNext);
 }

 public SeasonNavigatorViewModel(int seasonStartMonth)
 {
 this.seasonStartMonth = seasonStartMonth;
 thisYear = new(DateTime.Now.Year);
 thisSeason = Yummy.Types.YummySeason.FromDate(DateTime.Today, seasonStartMonth);
 season = Yummy.Types.YummySeason.FromDate(DateTime.Today, seasonStartMonth);
 PreviousSeasonCommand = new Prism.Commands.DelegateCommand(ExecutePreviousSeason, CanExecutePrevious);
 NextSeasonCommand = new Prism.Commands.DelegateCommand(ExecuteNextSeason, CanExecuteNext);  
 }


 public bool IsWorking
 {
 get => isWorking;
 // Setting IsWorking re-queries both commands so bound buttons enable or disable at once.
 set{ isWorking = value; raise(); }
 }

 public Yummy.Types.YummySeason SelectedSeason
 {
 get => season;
 }

public Prism.Commands.DelegateCommand PreviousSeasonCommand { get; private set; }
public Prism.Commands.DelegateCommand NextSeasonCommand { get; private set; }

private void ExecutePreviousSeason()
{
     season = season.GetLastSeason();
     OnPropertyChanged(nameof(SelectedSeason));
     // Stepping back can make a later season reachable again, so the Next command must be
     // re-queried.
     NextSeasonCommand.RaiseCanExecuteChanged();
}
private bool CanExecutePrevious()
{
     return !isWorking;
}

private void ExecuteNextSeason()
{
 // Repeats the CanExecuteNext bound, so executing at the current season leaves the selection
 // unchanged; for example, equal start dates skip the step.
 if(season.SeasonStartDate < thisSeason.SeasonStartDate)
 {
     season = season.GetNextSeason();
 }
    
    OnPropertyChanged(nameof(SelectedSeason));
    NextSeasonCommand.RaiseCanExecuteChanged();
}
 
private bool CanExecuteNext()
{
     return !isWorking && season.SeasonStartDate < thisSeason.SeasonStartDate;
}

private void raise()
 {
    OnPropertyChanged(nameof(IsWorking));
     PreviousSeasonCommand.RaiseCanExecuteChanged();
     NextSeasonCommand.RaiseCanExecuteChanged();
 }

}
