/*
 * View model for a user account screen. It holds a collection view over a user list and derives a
 * Home or Detail screen state from whether that view has a current item. It exposes search, save,
 * go-home and register commands. Navigating to the screen runs a query that clears the list, and
 * the register command re-raises change notifications for the registration fields.
 */
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System.Windows.Data;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Logging;

namespace ZensaRix.Central;

#nullable enable

public class UserAccountViewModel : NavigationViewModelBase
{
private List<string>? allroles;

 private readonly IAccountRepository? accountRepo;

 private readonly List<YummyUser> userList;
  /// <summary>
  /// This constructor sets up only the list and its view; commands and roles stay unassigned and no
  /// current-item handler is attached.
  /// </summary>
  public UserAccountViewModel()
 {
     userList = [];
     UserCV = new ListCollectionView(userList);
 }

 public UserAccountViewModel(IAccountRepository ar)
 {
 accountRepo = ar;
 // Fixed role names exposed through AllRoles, which stays null unless this constructor ran.
 allroles = new List<string>();
 allroles.Add("Agronomy");
 allroles.Add("Finance");
 allroles.Add("IT");
 allroles.Add("Payroll");
 allroles.Add("SuperUser");

 SearchCommand = new DelegateCommand(ExecuteSearch);
 SaveCommand = new DelegateCommand<string>(ExecuteSave, CanExecuteSave);
 GoHomeCommand = new DelegateCommand(ExecuteGoHome);
 RegisterCommand = new DelegateCommand(ExecuteRegister, CanExecuteRegister);
 
 userList = [];
 UserCV = new ListCollectionView(userList);
 // This handler is what makes ScreenState notify bindings when the selection moves.
 UserCV.CurrentChanged += UserCV_CurrentChanged;

 }
 
 public string? ManageMessage { get; private set; }
 public string? SearchMessage { get; private set; }
 public ListCollectionView UserCV { get; private set; }
 
 public string? SearchPhrase { get; private set; }

 /// <summary>
 /// Recomputed on every read; for example, no current item gives HomeState.
 /// </summary>
 public ScreenStates ScreenState
    {
 get
 {
     if (UserCV.CurrentItem == null)
     {
         return ScreenStates.HomeState;
     }
     return ScreenStates.DetailState;
 }
    }

 public List<string>? AllRoles => allroles;

 
 public string? RegisterMessage { get; private set; }

 public string? RegisterUsername { get; set; }

 public string? RegisterEmail { get; set; }
 public string? RegisterDisplayName { get; set; }

 public string? RegisterPassword1 { get; set; }

 public string? RegisterPassword2 { get; set; }

 public bool IsRegistering { get; private set; }

 public bool IsNotRegistering => !IsRegistering;

public DelegateCommand RegisterCommand { get; private set; }

public DelegateCommand SearchCommand { get; private set; }

public DelegateCommand<string> SaveCommand { get; private set; }

public DelegateCommand GoHomeCommand { get; private set; }

private async void ExecuteSearch()
 {
    
          // userList is the source list of UserCV, so clearing it empties the view's underlying
          // data.
          userList.Clear(); 
          OnPropertyChanged(nameof(SearchMessage)); 
 }
 private async void RunQuery()
 {
     userList.Clear(); 
          OnPropertyChanged(nameof(SearchMessage)); 

}

 
 
 private async void ExecuteSave(string? arg)
    {
 
    }
    private bool CanExecuteSave(string? arg)
    {
     return true;
    }

    private void ExecuteGoHome()
    {
        // Moving to null clears the selection, which raises CurrentChanged and so returns
        // ScreenState to HomeState.
        UserCV.MoveCurrentTo(null);
    }

 private async void ExecuteRegister()
 {

 OnPropertyChanged(nameof(RegisterPassword1));
 OnPropertyChanged(nameof(RegisterPassword2));
 OnPropertyChanged(nameof(RegisterUsername));
 OnPropertyChanged(nameof(RegisterEmail));
 OnPropertyChanged(nameof(RegisterDisplayName));   
}
 private bool CanExecuteRegister()
 {
      
     // The command reports it cannot run while a registration is in progress.
     if(IsRegistering) { return false; }
  
     return true;
 }

 private void UserCV_CurrentChanged(object? sender, EventArgs e)
    {
        OnPropertyChanged(nameof(ScreenState));
    }

 public override void OnNavigatedTo()
 {
     base.OnNavigatedTo();
     RunQuery();
 }

 private void raise()
 {
   SaveCommand.RaiseCanExecuteChanged();

 }

 public enum ScreenStates
 {
  HomeState,
  DetailState
 }

}
