namespace Talredex.Client.Login;

/// <summary>
/// Whether the user works in one organisation or chooses among several.
/// </summary>
public enum TalredexOrganisationMode
{
    SingleOrganisation = 0,
    MultiOrganisationDashboard = 1,
    /// <summary>
    /// An organisation must be chosen before the session is ready: the single-organisation flow.
    /// </summary>
    Required = SingleOrganisation
}

/// <summary>
/// Whether a location must, may or need not be chosen after the organisation.
/// </summary>
public enum TalredexLocationMode
{
    None = 0,
    Optional = 1,
    Required = 2,
    /// <summary>
    /// Required, and asked on every start: neither the last location nor the default is taken
    /// without asking.
    /// </summary>
    AskEveryStartup = 3
}
