using Yummy.Central;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Payroll;
using Yummy.Performance;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Yummy.Picking.Crunch;

/// <summary>
/// Represents summarized performance data for an individual picking worker's session, including work metrics,
/// productivity rates, cost calculations, and contextual information about their assignment and contractor.
/// </summary>
/// <remarks>Instances of this record encapsulate both raw worker performance statistics and calculated values
/// useful for productivity analysis, payroll, and reporting. All rate properties are scaled per hour.
/// Use the static factory method to create collections of performance statistics from event and employee data.</remarks>
/// <param name="WorkerId">The unique identifier for the worker. Null if the worker identifier is not applicable or unknown.</param>
/// <param name="EmployeeId">The unique identifier assigned to the employee to whom this session applies.</param>
/// <param name="EmployeeName">The full name of the employee associated with this session.</param>
/// <param name="OrgCode">The unique code identifying the organization that administered the session.</param>
/// <param name="OrgName">The display name of the organization responsible for the session.</param>
/// <param name="ContractorId">The unique identifier of the contractor retained for the session, if applicable.</param>
/// <param name="EmployerId">The unique identifier of the employer associated with the session, if applicable.</param>
/// <param name="EmployerName">The name of the contractor the worker is engaged through.</param>
/// <param name="SessionId">The unique identifier for the pick session, or null if not available.</param>
/// <param name="SessionName">The display name of the session, or null if no name was assigned.</param>
/// <param name="WorkDate">The date on which the pick session took place.</param>
/// <param name="DivisionCode">The code identifying the division associated with the session.</param>
/// <param name="DivisionName">The name of the division to which the session applies.</param>
/// <param name="LocationName">The name of the location where the session event is held.</param>
/// <param name="ActivityName">The name of the activity associated with the session.</param>
/// <param name="GeneratedAt">The date and time when the performance statistics were generated.</param>
/// <param name="Units">An array of unit cost details representing the costing for each unit processed during the session.</param>
/// <param name="HoursWorked">The total number of hours worked during the pick events included in this summary.</param>
/// <param name="Score">A normalized score representing the worker's productivity. A value of 1 corresponds to the average
/// across all workers.</param>
/// <param name="MinKgsPerHour">The lowest productivity rate, in kilograms per hour, achieved by any worker for the specified period.</param>
/// <param name="MaxKgsPerHour">The highest productivity rate, in kilograms per hour, achieved by any worker for the specified period.</param>
/// <param name="AvgKgsPerHour">The average productivity rate, in kilograms per hour, across all workers for the specified period.</param>
/// <param name="SdKgsPerHour">The standard deviation of productivity rates, in kilograms per hour, across all workers.</param>
/// <param name="WorkerCount">The total number of workers participating in the pick event or session.</param>
/// <param name="Rank">The worker's ranking compared to other workers, based on kilograms picked per hour.</param>
/// <param name="Cost">The total cost associated with the worker's pick events, or null if cost data is unavailable.</param>
public record PickerSessionPerfStats(
    long? WorkerId,
    int EmployeeId,
    string EmployeeName,
    string OrgCode,
    string OrgName,
    int ContractorId,
    int? EmployerId,
    string? EmployerName,
    int? SessionId,
    string? SessionName,
    DateTime WorkDate,
    string DivisionCode,
    string DivisionName,
    string LocationName,
    string ActivityName,
    DateTimeOffset GeneratedAt,
    PickUnitCost[] Units,
    decimal HoursWorked,
    decimal Score,
    decimal MinKgsPerHour,
    decimal MaxKgsPerHour,
    decimal AvgKgsPerHour,
    decimal SdKgsPerHour,
    int WorkerCount,
    int Rank,
    decimal? Cost
)
{

    /// <summary>
    /// Gets the total weight, in kilograms, of all items processed in this pick session.
    /// </summary>
    /// <value>The sum of the weights, in kilograms, for all pick units. This value reflects the aggregate amount of
    /// goods picked for the session.</value>
    [JsonIgnore]
    public decimal KgsPicked => Units.Sum(a => a.Kgs);

    /// <summary>
    /// Gets the total weight, in kilograms, of good units in the collection.
    /// </summary>
    [JsonIgnore]
    public decimal GoodKgs => Units.Where(a => !a.IsRubbish).Sum(a => a.Kgs);

    /// <summary>
    /// Gets the total weight, in kilograms, of all items classified as rubbish in the collection.
    /// </summary>
    [JsonIgnore]
    public decimal RubbishKgs => Units.Where(a => a.IsRubbish).Sum(a => a.Kgs);

    /// <summary>
    /// Creates a collection of performance statistics for good workers based on organizational, employee, session, and
    /// event data.
    /// </summary>
    /// <remarks>The returned collection is ordered by productivity rank, and statistics include calculated
    /// values such as kilograms per hour, score relative to the average, and position within the worker group. Use
    /// this method to generate ranking and reporting data for session performance analysis.</remarks>
    /// <param name="org">The organization for which the statistics are generated. Must not be null.</param>
    /// <param name="session">The session containing the event and related metadata. Must not be null.</param>
    /// <param name="pickers">The collection of employee performance records used to determine the worker count.</param>
    /// <param name="pickEvents">The collection of pick events used to calculate worker productivity and performance metrics.</param>
    /// <param name="employees">The complete list of employee records for looking up worker and contractor details by employee ID.</param>
    /// <param name="contractors">The complete list of contractor records for looking up worker and employer information.</param>
    /// <param name="readTime">The date and time at which the events were read for pickers included.</param>
    /// <returns>An enumerable collection of performance statistics for good workers, ranked by productivity and including
    /// related organizational, session, and event context.</returns>
    public static IEnumerable<PickerSessionPerfStats> CreateGoodWorkers(
        Organisation org,
        PickSession session,
        IEnumerable<PerfWorkerPay> pickers,
        IEnumerable<PickEventPerformance> pickEvents,
        IEnumerable<EmployeeSummary> employees,
        IEnumerable<Contractor> contractors,
        DateTimeOffset readTime)
    {
        // ToDictionary throws on a duplicate key, so employees must have unique ids and
        // contractors unique Ids.
        Dictionary<int, EmployeeSummary> employeeLookup = employees.ToDictionary(e => e.EmployeeId);
        Dictionary<int, Contractor> contractorLookup = contractors.ToDictionary(c => c.Id);

        // Workers are first ordered by employee id and then, with a stable sort, by rate
        // descending, so equal rates keep ascending id order. An employee missing from the lookup
        // gets a placeholder name and contractor id 0. A worker with no hours gets a rate of 0.
        List<(int EmployeeId, string EmployeeName, int ContractorId, decimal KgsPicked, decimal HoursWorked, decimal KgsPerHour, decimal? Cost, List<PickEventPerformance> PickerEvents)> gpickers =
            [.. from e in pickEvents
                group e by e.EmployeeId into g
                let employee = employeeLookup.GetValueOrDefault(g.Key)
                orderby g.Key
                select (
                    EmployeeId: g.Key,
                    EmployeeName: employee?.DisplayName ?? $"Employee {g.Key}",
                    ContractorId: employee?.ContractorId ?? 0,
                    KgsPicked: g.Sum(b => b.KgsPicked),
                    HoursWorked: g.Sum(c => c.HoursWorked),
                    KgsPerHour: g.Sum(d => d.HoursWorked) == 0 ? 0 : g.Sum(e => e.KgsPicked) / g.Sum(f => f.HoursWorked),
                    Cost: g.Sum(g => g.Cost),
                    PickerEvents: g.OrderBy(h => h.RecordedAt).ToList()
                ) into a
                orderby a.KgsPerHour descending
                select a];

        List<PickerSessionPerfStats> result = [];
        // Returning early here matters because Min and Max below would throw on an empty sequence.
        if (gpickers.Count == 0)
            return result;

        decimal total = pickEvents.Sum(p => p.KgsPicked);
        decimal hours = pickEvents.Sum(p => p.HoursWorked);
        // The session average is total kilograms over total hours, so it is weighted by hours, not
        // a mean of worker rates. A worker with 100 kg in 10 h and another with 30 kg in 1 h give
        // 130 / 11 ≈ 11.82 kg/h, where the mean of their rates would be 20. A session with no
        // hours gives 0.
        decimal avgKgsPerHour = hours > 0 ? total / hours : 0;

        // Workers with zero hours contribute a rate of 0, so the minimum can be 0.
        decimal[] kpi = [.. from p in gpickers select p.KgsPerHour];
        decimal min = kpi.Min();
        decimal max = kpi.Max();
        decimal avg = avgKgsPerHour;
        // The spread is the root of the mean squared distance of each worker's rate from the
        // hours-weighted session average, not from the plain mean of the rates. It is worked in
        // double and cast back to decimal. With rates 10 and 30 and an average of 11.82, the
        // squared gaps are 3.31 and 330.58, their mean is 166.94, and the spread is about 12.92.
        decimal sd = (decimal)Math.Sqrt(kpi.Average(v => Math.Pow((double)v - (double)avg, 2)));

        var ev = gpickers;

        // Units are merged across a worker's events by name and detail, with the counts, weights
        // and costs summed. The variant, outer and inner names and the rubbish flag come from the
        // first unit in the group. Because events are sorted by RecordedAt, that is the earliest
        // recorded one.
        Func<IEnumerable<PickEventPerformance>, PickUnitCost[]> getUnits = pevents =>
        [.. from u in pevents.SelectMany(a => a.Units)
            group u by new { u.UnitName, u.UnitDetail } into g
            select new PickUnitCost(
                g.Key.UnitName,
                g.Key.UnitDetail,
                g.First().PayableVariantName,
                g.Sum(a => a.PayableQty),
                g.Sum(a => a.Kgs),
                g.Sum(a => a.OuterCount),
                g.First().OuterName,
                g.Sum(a => a.InnerCount),
                g.First().InnerName,
                g.First().IsRubbish,
                g.Sum(a => a.Cost)
            )
        ];

        // Rank is the 1-based position in the ordered list, so tied rates still get distinct,
        // consecutive ranks in ascending employee id order. Score is the worker's rate over the
        // session average, so 10 kg/h against 11.82 gives about 0.85, and a zero average gives 0.
        // WorkerCount is the count of the pickers sequence, independent of how many workers have
        // events.
        result =
        [.. from p in ev
            let employer = employeeLookup.GetValueOrDefault(p.EmployeeId)
            let contractor = contractorLookup.GetValueOrDefault(p.ContractorId)
            select new PickerSessionPerfStats(
                 employer?.WorkerId,
                 p.EmployeeId,
                 p.EmployeeName,
                 org.Code,
                 org.Name,
                 p.ContractorId,
                 contractor?.EmployerId,
                 contractor?.ContractorName ?? $"Contractor {p.ContractorId}",
                 session.SessionId,
                 session.SessionTitle,
                 session.WorkDate,
                 session.DivisionCode,
                 session.DivisionName,
                 session.LocationName,
                 session.ActivityName,
                 readTime,
                 getUnits(p.PickerEvents),
                 p.HoursWorked,
                 avgKgsPerHour == 0 ? 0 : p.KgsPerHour / avgKgsPerHour,
                 min,
                 max,
                 avgKgsPerHour,
                 sd,
                 pickers.Count(),
                 ev.FindIndex(a => a.EmployeeId == p.EmployeeId) + 1,
                 p.Cost
                 )
        ];
        return result;
    }
}
