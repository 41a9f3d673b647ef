/*
 * Hosts a settings view model during navigation. It loads the configuration into that view model
 * on arrival and saves it on leaving. The save-and-close command saves first and then signals
 * Closed with true.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Client.UI;

namespace ZensaRix.CommonViews;

public class SettingsHolderVM : NavigationViewModelBase
{
 private Subject<bool> closedSubject = new Subject<bool>();
 private readonly Yummy.App.ISettingsVM settingsVM;
 private Yummy.App.IAppConfig config;

 
        
    public SettingsHolderVM(Yummy.App.ISettingsVM settingsVM, Yummy.App.IAppConfig config)
    {
        this.settingsVM = settingsVM;
        this.config = config;
        SaveAndCloseCommand = new(ExecuteSaveAndClose);
    }

    public IObservable<bool> Closed => closedSubject.AsObservable();

    public object SettingsVM
    {
        get => settingsVM;
 }

 public Prism.Commands.DelegateCommand SaveAndCloseCommand { get; private set; }
 
    private async void ExecuteSaveAndClose()
    {
        await settingsVM.SaveConfig(config);
     
        // Reached only after the awaited save finishes, so if saving throws, Closed is not
        // signalled.
        closedSubject.OnNext(true);
        
    }

    public override async void OnNavigatedTo()
    {
        await settingsVM.LoadConfig(config); 
    }

 public override async void OnNavigatedFrom()
 {
     await settingsVM.SaveConfig(config);
 }
 
}
