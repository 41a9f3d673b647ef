/*
 * Application domains with explicit numeric values, running from Global at 0 to FieldApp at 70.
 */
namespace Yummy.App;

public enum ApplicationDomain
{
    Global = 0,
    Server = 10,
    Client = 50,
    FMS = 60,
    FieldApp = 70
}
