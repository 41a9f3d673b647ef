/*
 * Declares a reporter that lists its report names and runs one by name over pay records and a file
 * name.
 */
namespace Yummy.Performance;

public interface IPerfReporter
{
    IEnumerable<string> ReportNames { get; }
    Task<string> RunReport(string reportName, IEnumerable<PerfWorkerPay> records, string fileName);
}
