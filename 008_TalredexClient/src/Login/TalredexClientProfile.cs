namespace Talredex.Client.Login;

public abstract record TalredexAccessScope
{
  public sealed record SingleOrganisation(string OrganisationCode) : TalredexAccessScope;

  public sealed record MultiOrganisation(IReadOnlyList<string> OrganisationCodes) : TalredexAccessScope;
}

public sealed record TalredexClientProfile
{
  /// <summary>
  /// promptForEmail asks for the email address as the user name; supportsOfflineContinue lets the
  /// session become ready when device registration cannot reach the server; requestLocationContext
  /// false drops the location step whatever the location mode; initializeLocationAutomatically
  /// takes the last location again; doneAction is the location the step settles on when nothing
  /// else is chosen. Only a multi-organisation dashboard skips auto-selection, reuse of the last
  /// organisation and device registration.
  /// </summary>
  public TalredexClientProfile(
    TalredexOrganisationMode organisationMode,
    TalredexLocationMode locationMode,
    bool promptForEmail,
    bool supportsOfflineContinue,
    bool requestLocationContext,
    bool initializeLocationAutomatically,
    string? doneAction)
  {
    var dashboard = organisationMode == TalredexOrganisationMode.MultiOrganisationDashboard;
    OrganisationMode = organisationMode;
    LocationMode = requestLocationContext ? locationMode : TalredexLocationMode.None;
    AutoSelectSingleOrganisation = !dashboard;
    ReuseLastOrganisation = !dashboard;
    ReuseLastLocation = initializeLocationAutomatically;
    RegisterDeviceWhenOrganisationSelected = !dashboard;
    DefaultLocation = doneAction;
    PromptForEmail = promptForEmail;
    SupportsOfflineContinue = supportsOfflineContinue;
  }

  public TalredexOrganisationMode OrganisationMode { get; init; }
  public TalredexLocationMode LocationMode { get; init; }
  public bool AutoSelectSingleOrganisation { get; init; }
  public bool ReuseLastOrganisation { get; init; }
  public bool ReuseLastLocation { get; init; }
  public bool RegisterDeviceWhenOrganisationSelected { get; init; }
  public string? DefaultLocation { get; init; }
  public bool PromptForEmail { get; init; }
  public bool SupportsOfflineContinue { get; init; }

  /// <summary>
  /// The default location argument is "unknown"; passing null explicitly makes a location Required
  /// instead of Optional.
  /// </summary>
  public static TalredexClientProfile SingleOrganisation(string? defaultLocation = "unknown") =>
    new(
      TalredexOrganisationMode.SingleOrganisation,
      defaultLocation is null ? TalredexLocationMode.Required : TalredexLocationMode.Optional,
      promptForEmail: false,
      supportsOfflineContinue: false,
      requestLocationContext: true,
      initializeLocationAutomatically: true,
      doneAction: defaultLocation);

  /// <summary>
  /// A dashboard that spans organisations reuses no earlier choice, registers no device and has no
  /// location.
  /// </summary>
  public static TalredexClientProfile MultiOrganisationDashboard() =>
    new(
      TalredexOrganisationMode.MultiOrganisationDashboard,
      TalredexLocationMode.None,
      promptForEmail: false,
      supportsOfflineContinue: false,
      requestLocationContext: false,
      initializeLocationAutomatically: false,
      doneAction: null);
}
