/*
 * Declares pay calculation for a performance worker: computing pay, turning output targets into
 * unit rates, and setting event costs and pay rates. Both setters return nothing.
 */
using Yummy.Employees;
using Yummy.Payroll;
using Yummy.Picking;

namespace Yummy.Performance;

public interface IPayCalculator
{
    decimal CalculatePay(IPerfWorker p);

    IEnumerable<UnitRate> TransformOutputsToRates(PerfWorkerPay p, IEnumerable<UnitOutputTarget> rates);

    void SetEventCosts(IEnumerable<PickEventPerformance> events, PerfWorkerPay p);
    
    void SetPayRates(IPerfWorker perf, IEnumerable<UnitRate> rates);
}
