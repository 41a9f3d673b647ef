/*
 * Lists the payroll and shed reports and the service that renders them. Create gathers every
 * report class's ReportInfo entries, builds one reporting service over templates embedded in this
 * assembly, and passes it to the constructor. The constructor then creates one instance of each
 * report class, all sharing that service. Reports exposes those instances.
 */
using Punfai.Report;
using Punfai.Report.Ibex;
using Punfai.Report.ReportTypes;
using System.Reflection;
using Yummy;
using Yummy.Logging;
using Yummy.Reporter;

namespace Yummy.Reporter;

public class ReportMachine
{
    protected readonly IReportingService reportingService;
    protected readonly ILoggerFacade logger;

    /// <summary>
    /// The order of adds in the constructor is the order callers see through Reports.
    /// </summary>
    private List<ITalredexReport> agreports = new List<ITalredexReport>();
    
    public ReportMachine(IReportingService reportingService, ILoggerFacade logger)
    {
        this.reportingService = reportingService;
        this.logger = logger;

        // These ten classes match those whose infos Create registers; a class added here but not
        // in Create would have no template registered with a service built by Create.
        agreports.Add(new Payroll.EmployerPaymentAllocation(reportingService));
        agreports.Add(new Payroll.PayrollEmployerWeeks(reportingService));
        agreports.Add(new Payroll.EmployeePayStatsReport(reportingService));
        agreports.Add(new Payroll.PayrollAccountingControlReport(reportingService));
        agreports.Add(new Payroll.PayDetailsDailyReport(reportingService));
        agreports.Add(new Payroll.PayEntitlementsReport(reportingService));
        agreports.Add(new Payroll.StatePayrollReport(reportingService));
        agreports.Add(new Payroll.MonthlyProductionCostsReport(reportingService));
        agreports.Add(new Payroll.WeeklyCostsReport(reportingService));

        agreports.Add(new Shed.PalletLabeller(reportingService));
    }

    public static async Task<ReportMachine> Create(ILoggerFacade logger)
    {
        var infos = new List<ReportInfo>();
        infos.AddRange(Payroll.EmployerPaymentAllocation.GetReportInfos());
        infos.AddRange(Payroll.PayrollEmployerWeeks.GetReportInfos());
        infos.AddRange(Payroll.EmployeePayStatsReport.GetReportInfos());
        infos.AddRange(Payroll.PayrollAccountingControlReport.GetReportInfos());
        infos.AddRange(Payroll.PayDetailsDailyReport.GetReportInfos());
        infos.AddRange(Payroll.PayEntitlementsReport.GetReportInfos());
        infos.AddRange(Payroll.StatePayrollReport.GetReportInfos());
        infos.AddRange(Payroll.MonthlyProductionCostsReport.GetReportInfos());
        infos.AddRange(Payroll.WeeklyCostsReport.GetReportInfos());
        infos.AddRange(Shed.PalletLabeller.GetReportInfos());

        // The service can render FO, XML, CSV and plain-text reports. No scripts are supplied.
        var service = await ReportingService.CreateAssemblyEmbedded(types: [new IbexFoReportType(), new XmlReportType(), new CsvReportType(), new TextReportType()],
            sourceAssembly: Assembly.GetExecutingAssembly(),
            reportInfos: infos, scripts: null);

        
        return new ReportMachine(service, logger);
    }

    public IEnumerable<ITalredexReport> Reports => agreports;
}
