using Yummy.App;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Logging;
using Yummy.Payroll;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.App;

/// <summary>
/// The payroll screen's payslips page, as the farm composes it; it has no view yet.
/// </summary>
public class BrowsePayslipsViewModel(FarmAppSettings farmApp, IMessageStream messageStream, IContractorQuery contractorQuery,
    IEmployeeClient employeeQuery, IPayslipQuery payslipQuery, IOrgConfigQuery orgConfigQuery, ILoggerFacade logger,
    IWorkQuery workQuery, ILocationQuery locationQuery, IOrganisationQuery orgQuery, IDivisionQuery divisionQuery) : NavigationViewModelBase
{
    public override string Title { get; protected set; } = "Payslips";
}

/// <summary>
/// The payroll screen's stats page, as the farm composes it; it has no view yet.
/// </summary>
public class PayrollStatsViewModel(IPayslipQuery payslipQuery, IActivityQuery activityQuery, IContractorQuery contractorQuery,
    ILocationQuery locationQuery, IEmployeeClient employeeQuery, IMessageStream messageStream, FarmAppSettings farmApp,
    IDivisionQuery divisionQuery, IOrgConfigQuery orgConfigQuery) : NavigationViewModelBase
{
    public override string Title { get; protected set; } = "Stats";
}
