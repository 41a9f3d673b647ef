using Yummy.App;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Which names an ID card prints beside the employee: the contractor, the recruiter and the farm.
/// The choices are kept in the local user config, so every card printed on this PC follows them.
/// </summary>
public class EmployeeCardPrintOptionsVM : BindableBase, ISettingsVM
{
    public const string ShowContractorKey = "IDCardShowContractor";
    public const string ShowRecruiterKey = "IDCardShowRecruiter";
    public const string ShowFarmNameKey = "IDCardShowFarmName";

    private bool showContractor;
    private bool showRecruiter;
    private bool showFarmName;

    /// <summary>The values given are the defaults, used until the config holds a choice.</summary>
    public EmployeeCardPrintOptionsVM(bool showContractor, bool showRecruiter, bool showFarmName)
    {
        this.showContractor = showContractor;
        this.showRecruiter = showRecruiter;
        this.showFarmName = showFarmName;
    }

    public bool ShowContractor { get => showContractor; set => SetProperty(ref showContractor, value); }
    public bool ShowRecruiter { get => showRecruiter; set => SetProperty(ref showRecruiter, value); }
    public bool ShowFarmName { get => showFarmName; set => SetProperty(ref showFarmName, value); }

    public Task LoadConfig(IAppConfig config)
    {
        ShowContractor = config.GetBoolean(ShowContractorKey) ?? showContractor;
        ShowRecruiter = config.GetBoolean(ShowRecruiterKey) ?? showRecruiter;
        ShowFarmName = config.GetBoolean(ShowFarmNameKey) ?? showFarmName;
        return Task.CompletedTask;
    }

    public async Task SaveConfig(IAppConfig config)
    {
        config.Set(ShowContractorKey, ShowContractor);
        config.Set(ShowRecruiterKey, ShowRecruiter);
        config.Set(ShowFarmNameKey, ShowFarmName);
        await config.Save();
    }

    /// <summary>
    /// The names a card prints under the saved choices (all shown when nothing is saved); a hidden
    /// name is null. The employer line is made from the shown contractor and recruiter.
    /// </summary>
    public static (string? contractorName, string? recruiterName, string? farmName, string? employerName) GetCardPrintOptions(
        IAppConfig config, string? contractorName, string? recruiterName, string? farmName)
    {
        var contractor = config.GetBoolean(ShowContractorKey) ?? true ? contractorName : null;
        var recruiter = config.GetBoolean(ShowRecruiterKey) ?? true ? recruiterName : null;
        var farm = config.GetBoolean(ShowFarmNameKey) ?? true ? farmName : null;
        return (contractor, recruiter, farm, EmployeeSummary.GetEmployerName(contractor, recruiter));
    }
}
