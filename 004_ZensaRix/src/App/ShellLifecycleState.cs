namespace ZensaRix.App;

/// <summary>
/// Where the shell window is in its life, from start through sign-in and farm choice to an open
/// farm, with the two error states. ShellLifecycleTracker records each move between them.
/// </summary>
public enum ShellLifecycleState
{
    Starting,
    SignedOut,
    SigningIn,
    LoginIn,
    LoginReady,
    FarmSelection,
    ChoosingFarm,
    OpeningFarm,
    FarmOpen,
    ClosingFarm,
    RecoverableError,
    FatalError
}
