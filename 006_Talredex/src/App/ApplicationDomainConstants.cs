/*
 * Each array lists the ApplicationDomain values for one kind of app. Every group includes Global,
 * and the FieldApp and FMS groups add their own domain on top of Global and Client.
 */
namespace Talredex.App;

public class ApplicationDomainConstants
{
    public static ApplicationDomain[] TalredexAppDomains =
    {
        ApplicationDomain.Global,
        ApplicationDomain.Client,
    };

    public static ApplicationDomain[] ServerDomains =
    {
        ApplicationDomain.Global,
        ApplicationDomain.Server,
    };

    public static ApplicationDomain[] FieldAppDomains =
    {
        ApplicationDomain.Global,
        ApplicationDomain.Client,
        ApplicationDomain.FieldApp
    };

    public static ApplicationDomain[] FMSDomains =
    {
        ApplicationDomain.Global,
        ApplicationDomain.Client,
        ApplicationDomain.FMS
    };
}
