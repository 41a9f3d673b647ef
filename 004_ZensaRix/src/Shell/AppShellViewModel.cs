/*
 * Drives the shell window through its starting, sign-in, farm-opening, farm-open and
 * recoverable-error stages. Each Show method sets State, StatusMessage and CurrentContent
 * together. Setting CurrentContent to null brings up the status panel instead of a child view.
 * ShowStarting, ShowLogin, ShowOpeningFarm and ShowFarm clear any pending recovery action,
 * ShowRecoverableError replaces it, and ShowOpeningFarmName only updates the status text.
 */
using Prism.Commands;
using Yummy.Types;
using System;
using System.Threading.Tasks;
using ZensaRix.App;

namespace ZensaRix.Shell
{
    public class AppShellViewModel : BindableBase
    {
        ShellLifecycleState state;
        object currentContent;
        LoginViewModel login;
        MainViewModel farmShell;
        string statusMessage = "Starting Talredex FMS...";
        string titleBarMessage = "Talredex FMS";
        double windowWidth = 900;
        double windowHeight = 600;
        double windowLeft = 100;
        double windowTop = 50;
        string recoverableErrorActionText;
        /// <summary>
        /// Callback passed with a recoverable error; while null, no action button is shown and the
        /// command cannot execute.
        /// </summary>
        Func<Task> recoverableErrorAction;
        /// <summary>
        /// True while the callback is being awaited, so the command disables itself and repeated
        /// clicks cannot start a second run.
        /// </summary>
        bool isRecovering;

        public AppShellViewModel()
        {
            // The can-execute predicate reads fields the command cannot observe, so every change
            // to them is followed by RaiseCanExecuteChanged.
            RecoverableErrorActionCommand = new DelegateCommand(ExecuteRecoverableErrorAction, CanExecuteRecoverableErrorAction);
        }

        public ShellLifecycleState State
        {
            get => state;
            private set => SetProperty(ref state, value);
        }

        public object CurrentContent
        {
            get => currentContent;
            private set 
            {
                // SetProperty returns true only on an actual change, and IsStatusContentVisible is
                // derived from this value, so it is notified alongside.
                if (SetProperty(ref currentContent, value))
                {
                    RaisePropertyChanged(nameof(IsStatusContentVisible));
                }
            }
        }

        public LoginViewModel Login
        {
            get => login;
            private set => SetProperty(ref login, value);
        }

        public MainViewModel FarmShell
        {
            get => farmShell;
            private set => SetProperty(ref farmShell, value);
        }

        public string StatusMessage
        {
            get => statusMessage;
            private set
            {
                if (SetProperty(ref statusMessage, value))
                {
                    RaisePropertyChanged(nameof(IsStatusMessageVisible));
                }
            }
        }

        public string TitleBarMessage
        {
            get => titleBarMessage;
            private set => SetProperty(ref titleBarMessage, value);
        }

        public double WindowWidth
        {
            get => windowWidth;
            set => SetProperty(ref windowWidth, value);
        }

        public double WindowHeight
        {
            get => windowHeight;
            set => SetProperty(ref windowHeight, value);
        }

        public double WindowLeft
        {
            get => windowLeft;
            set => SetProperty(ref windowLeft, value);
        }

        public double WindowTop
        {
            get => windowTop;
            set => SetProperty(ref windowTop, value);
        }

        public bool IsStatusContentVisible => CurrentContent == null;
        public bool IsStatusMessageVisible => !string.IsNullOrWhiteSpace(StatusMessage);
        /// <summary>
        /// This has no backing field, so ShowRecoverableError and ClearRecoverableErrorAction raise
        /// its change notification explicitly.
        /// </summary>
        public bool IsRecoverableErrorActionVisible => State == ShellLifecycleState.RecoverableError && recoverableErrorAction != null;

        public string RecoverableErrorActionText
        {
            get => recoverableErrorActionText;
            private set => SetProperty(ref recoverableErrorActionText, value);
        }

        public DelegateCommand RecoverableErrorActionCommand { get; }

        public void ShowStarting(string message)
        {
            State = ShellLifecycleState.Starting;
            StatusMessage = message;
            ClearRecoverableErrorAction();
            CurrentContent = null;
        }

        public void ShowLogin(LoginViewModel loginViewModel)
        {
            Login = loginViewModel;
            FarmShell = null;
            // A null view model also lands in LoginIn, because the null-conditional yields null;
            // one that already holds an authenticated user goes to LoginReady.
            State = loginViewModel?.AuthenticatedUser == null ? ShellLifecycleState.LoginIn : ShellLifecycleState.LoginReady;
            StatusMessage = "Sign in to Talredex FMS.";
            TitleBarMessage = "Talredex FMS";
            ClearRecoverableErrorAction();
            CurrentContent = loginViewModel;
        }

        public void ShowOpeningFarm(LoginReadyResult readyResult)
        {
            State = ShellLifecycleState.OpeningFarm;
            // A generic text shows until ShowOpeningFarmName replaces it with the organisation
            // name.
            StatusMessage = "Opening...";
            ClearRecoverableErrorAction();
            CurrentContent = null;
        }

        public void ShowOpeningFarmName(string organisationName)
        {
            // A name that arrives after the shell has left OpeningFarm leaves the newer stage's
            // message untouched, and a blank name keeps "Opening...".
            if (State != ShellLifecycleState.OpeningFarm || string.IsNullOrWhiteSpace(organisationName))
            {
                return;
            }

            StatusMessage = organisationName;
        }

        public void ShowFarm(MainViewModel farmShellViewModel)
        {
            FarmShell = farmShellViewModel;
            State = ShellLifecycleState.FarmOpen;
            // An empty message makes IsStatusMessageVisible false, which hides the status text.
            StatusMessage = string.Empty;
            // Falls back to the default title when either the view model or its title is null.
            TitleBarMessage = farmShellViewModel?.TitleBarMessage ?? "Talredex FMS";
            ClearRecoverableErrorAction();
            CurrentContent = farmShellViewModel;
        }

        /// <summary>
        /// For example, ShowRecoverableError("Connection lost", "Retry", reconnect) shows a Retry
        /// button that runs reconnect, while omitting the action leaves the button hidden.
        /// </summary>
        public void ShowRecoverableError(string message, string actionText = null, Func<Task> action = null)
        {
            State = ShellLifecycleState.RecoverableError;
            StatusMessage = message;
            RecoverableErrorActionText = actionText;
            recoverableErrorAction = action;
            RaisePropertyChanged(nameof(IsRecoverableErrorActionVisible));
            RecoverableErrorActionCommand.RaiseCanExecuteChanged();
            CurrentContent = null;
        }

        /// <summary>
        /// Declared async void because DelegateCommand takes a synchronous delegate; the finally
        /// block re-enables the command even if the callback throws.
        /// </summary>
        async void ExecuteRecoverableErrorAction()
        {
            if (recoverableErrorAction == null)
            {
                return;
            }

            isRecovering = true;
            RecoverableErrorActionCommand.RaiseCanExecuteChanged();

            try
            {
                await recoverableErrorAction();
            }
            finally
            {
                isRecovering = false;
                RecoverableErrorActionCommand.RaiseCanExecuteChanged();
            }
        }

        bool CanExecuteRecoverableErrorAction()
        {
            return !isRecovering && recoverableErrorAction != null;
        }

        void ClearRecoverableErrorAction()
        {
            RecoverableErrorActionText = null;
            recoverableErrorAction = null;
            RaisePropertyChanged(nameof(IsRecoverableErrorActionVisible));
            RecoverableErrorActionCommand.RaiseCanExecuteChanged();
        }
    }
}
