namespace ZensaRix.App;

/// <summary>
/// The step LoginViewModel's sign-in has reached: restoring a saved session, signing in, choosing
/// a farm and then a location, ready to open the farm, or stopped at an error the user can retry.
/// </summary>
public enum LoginFlowState
{
    SignedOut,
    Initializing,
    SigningIn,
    ChoosingFarm,
    ChoosingLocation,
    Ready,
    RecoverableError
}
