namespace Talredex.Client.Login;

/// <summary>
/// Whether the user works in one organisation or chooses among several.
/// </summary>
public enum TalredexOrganisationMode
{
    SingleOrganisation = 0,
    MultiOrganisationDashboard = 1
}

/// <summary>
/// Whether a location must, may or need not be chosen after the organisation.
/// </summary>
public enum TalredexLocationMode
{
    None = 0,
    Optional = 1,
    Required = 2
}
