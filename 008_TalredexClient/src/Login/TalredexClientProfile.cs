namespace Talredex.Client.Login;

public abstract record TalredexAccessScope
{
  public sealed record SingleOrganisation(string OrganisationCode) : TalredexAccessScope;

  public sealed record MultiOrganisation(IReadOnlyList<string> OrganisationCodes) : TalredexAccessScope;
}

public sealed record TalredexClientProfile(
  TalredexOrganisationMode OrganisationMode,
  TalredexLocationMode LocationMode,
  bool AutoSelectSingleOrganisation,
  bool ReuseLastOrganisation,
  bool ReuseLastLocation,
  bool RegisterDeviceWhenOrganisationSelected,
  string? DefaultLocation)
{
  /// <summary>
  /// The default location argument is "unknown"; passing null explicitly makes a location Required
  /// instead of Optional.
  /// </summary>
  public static TalredexClientProfile SingleOrganisation(string? defaultLocation = "unknown") =>
    new(
      TalredexOrganisationMode.SingleOrganisation,
      defaultLocation is null ? TalredexLocationMode.Required : TalredexLocationMode.Optional,
      AutoSelectSingleOrganisation: true,
      ReuseLastOrganisation: true,
      ReuseLastLocation: true,
      RegisterDeviceWhenOrganisationSelected: true,
      DefaultLocation: defaultLocation);

  /// <summary>
  /// A dashboard that spans organisations reuses no earlier choice, registers no device and has no
  /// location.
  /// </summary>
  public static TalredexClientProfile MultiOrganisationDashboard() =>
    new(
      TalredexOrganisationMode.MultiOrganisationDashboard,
      TalredexLocationMode.None,
      AutoSelectSingleOrganisation: false,
      ReuseLastOrganisation: false,
      ReuseLastLocation: false,
      RegisterDeviceWhenOrganisationSelected: false,
      DefaultLocation: null);
}
