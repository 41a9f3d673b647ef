/*
 * Holds permission strings, mostly dotted; worker and assets each have a bare area name beside
 * their dotted children, and user.add has no bare parent.
 */
namespace Talredex.Security;

public static class UserPermissions
{
    public const string UserAdd = "user.add";

    /// <summary>
    /// Stands alone and is a different string from worker.payroll, so one never matches the other.
    /// </summary>
    public const string Payroll = "payroll";

    public const string Worker = "worker";
    public const string WorkerView = "worker.view";
    public const string WorkerHire = "worker.hire";
    public const string WorkerModify = "worker.modify";
    public const string WorkerPayroll = "worker.payroll";

    public const string Assets = "assets";
    public const string AssetsMechanic = "assets.mechanic";
    public const string AssetsOperator = "assets.operator";

}
