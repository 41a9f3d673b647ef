/*
 * Builds a picking session's performance statistics from the workers' pay records plus reference
 * lists of blocks, cultivars, growers, employees and contractors. An instance fetches those
 * reference lists through its queries on its first Load, keeps them in fields and reuses them on
 * later loads. The static LoadSession does the actual crunching, so it can also be called directly
 * with lists the caller already holds. Load stores its latest task so GetResult can hand the same
 * task back later.
 */
using Yummy.Agronomy;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Central;
using Yummy.Performance;
using Yummy.Types;
using Yummy.List;
using System.Threading.Tasks;

namespace Yummy.Picking.Crunch;


public class PickSessionCruncher
{
    readonly IBlockQuery blockQuery;
    readonly IRunnerGrowerQuery growerQuery;
    readonly ICultivarQuery cultivarQuery;
    readonly IEmployeeQuery employeeQuery;
    readonly IContractorQuery contractorQuery;

    readonly Organisation org;

    /// <summary>
    /// Task from the most recent Load; it stays null until Load is first called.
    /// </summary>
    Task<ResultMessage<PickSessionCrunchResult>>? resultTask = null;

    /// <summary>
    /// Cached reference lists filled by loadLists; blocks being non-null is what beginLoad checks
    /// to decide the lists are already loaded.
    /// </summary>
    IEnumerable<Block>? blocks = null;
    IEnumerable<EmployeeSummary>? employees = null;
    IEnumerable<Contractor>? contractors = null;

    IEnumerable<Cultivar>? cultivars = null;
    IEnumerable<RunnerGrower>? growers = null;

    public PickSessionCruncher
    (
        Organisation org,
        IBlockQuery blockQuery,
        ICultivarQuery cultivarQuery,
        IRunnerGrowerQuery growerQuery,
        IEmployeeQuery employeeQuery,
        IContractorQuery contractorQuery
    )
    {
        this.blockQuery = blockQuery;
        this.cultivarQuery = cultivarQuery;
        this.growerQuery = growerQuery;
        this.org = org;
        this.employeeQuery = employeeQuery;
        this.contractorQuery = contractorQuery;
    }


    public static ResultMessage<PickSessionCrunchResult> LoadSession
    (
        Organisation org,
        PickSession session,
        IEnumerable<PerfWorkerPay> perfPickerPays,
        IEnumerable<EmployeeSummary> employees,
        IEnumerable<Contractor> contractors,
        IEnumerable<Block> blocks,
        IEnumerable<Cultivar> cultivars,
        IEnumerable<RunnerGrower> growers,
        DateTimeOffset readTime
    )
    {

    // The session summary is built from the raw pay records, not from the event list built below.
    PickSessionPerfStats summary = PickSessionPerfStats.Create(
        org.Code,
        session,
        perfPickerPays,
        contractors,
        readTime
        );

        // Every pay event from every worker, flattened into one list and sorted oldest first by
        // RecordedAt. This single list feeds the picker, block and station stats, so all three see
        // the same events in the same order.
        var events = perfPickerPays.SelectMany(a => a.GetPickPayEvents())
            .OrderBy(e => e.RecordedAt)
            .ToList();

        IEnumerable<PickerSessionPerfStats> pickerStats = PickerSessionPerfStats.CreateGoodWorkers(org,
            session,
            perfPickerPays,
            events,
            employees,
            contractors,
            readTime        
        );


        IEnumerable<BlockSessionPerfStats> blockStats = BlockSessionPerfStats.CreateFrom(
            org.Code,
            session,
            events,
            blocks,
            cultivars,
            growers,
            readTime
        );

        IEnumerable<StationSessionPerfStats> pickingStationStats = StationSessionPerfStats.CreateFrom(
            org.Code,
            session,
            events,
            readTime
        );
        

        // Every part of the result was built with the same readTime, so the whole result describes
        // one instant.
        return ResultMessage.Succeed(new PickSessionCrunchResult(
                GeneratedAt: readTime,
                SessionPerfStats: summary,
                PickerSessionPerfStats: pickerStats,
                BlockSessionPerfStats: blockStats,
                StationPerfStats: pickingStationStats
            )
        );    
    }

    public Task<ResultMessage<PickSessionCrunchResult>> Load(PickSession session, IEnumerable<PerfWorkerPay> perfWorkers)
    {
        resultTask = null;
        resultTask = beginLoad(session, perfWorkers);
        return resultTask;
    }

    async private Task<ResultMessage<PickSessionCrunchResult>> beginLoad(PickSession session, IEnumerable<PerfWorkerPay> perfWorkers)
    {
        // Taken before any list loading, so the results are stamped with the time the load started
        // rather than the time the lists arrived.
        DateTimeOffset readTime = DateTimeOffset.UtcNow;

        // Lists are fetched only on this instance's first load. Later loads reuse them unchanged,
        // so new or edited blocks, employees and the like are not seen by this instance.
        if (blocks == null)
            await loadLists();
        
        return LoadSession(org, session, perfWorkers, employees, contractors, blocks, cultivars, growers, readTime);

    }


    /// <summary>
    /// Returns null until Load has been called; afterwards it returns the task from the latest
    /// call.
    /// </summary>
    public Task<ResultMessage<PickSessionCrunchResult>>? GetResult()
    {
        return resultTask;
    }


    /// <summary>
    /// All five queries start before any await so they run at the same time; blocks is assigned
    /// last, so a concurrent beginLoad sees it set only once every list is loaded, and loads the
    /// lists itself until then.
    /// </summary>
    async  Task loadLists()
    {
        var getBlocks = blockQuery.GetAll();
        var getGrowers = growerQuery.GetAllAsync();
        var getCultivars = cultivarQuery.GetAllAsync();
        var getEmployees = employeeQuery.GetAllAsync();
        var getContractors = contractorQuery.GetAllAsync();

        growers = await getGrowers;
        cultivars = await getCultivars;
        employees = await getEmployees;
        contractors = await getContractors;
        blocks = await getBlocks;
    }
}
