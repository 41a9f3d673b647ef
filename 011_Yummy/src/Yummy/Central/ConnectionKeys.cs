/*
 * Lists the string names used to look up client connection settings, one constant per setting plus
 * a name for the group they belong to.
 */
namespace Yummy.Central;

public static class ConnectionKeys
{
	/// <summary>
	/// Unlike every other constant here, this value differs from its member name.
	/// </summary>
	public const string ConnectionsConfigSection = "ClientConnections";
	/// <summary>
	/// From here down each value equals its member name, but lookups go by the string, so renaming
	/// a member changes nothing unless the value changes too.
	/// </summary>
	public const string AuthServer = "AuthServer";
	public const string ApiRoot = "ApiRoot";
	public const string ApiToken = "ApiToken";
	public const string ApiCentral = "ApiCentral";
	public const string ApiFarm = "ApiFarm";
	public const string AzureFieldEventQueueName = "AzureFieldEventQueueName";
	public const string AzureEventQueueNamespace = "AzureEventQueueNamespace";
	public const string AzureWeatherEventHub = "AzureWeatherEventHub";
	public const string DeepFieldQueueName = "DeepFieldQueueName";
	public const string FieldBusSender = "FieldBusSender";
	public const string FieldBusWorker = "FieldBusWorker";
	public const string FieldAppQueueName = "FieldAppQueueName";
	public const string InstallerBaseUrl = "InstallerBaseUrl";
	public const string InstallerBlobStorage = "InstallerBlobStorage";
	public const string IbexLicence = "IbexLicence";
	public const string IbexLicenceV6 = "IbexLicenceV6";
	public const string SendGridApiKey = "SendGridApiKey";
	public const string AzurePhotoBlobStorage = "AzurePhotoBlobStorage";
	public const string AzurePassportBlobStorage = "AzurePassportBlobStorage";
	public const string AzureDiagnosticsBlobStorage = "AzureDiagnosticsBlobStorage";
	public const string AzureQABlobStorage = "AzureQABlobStorage";
}
