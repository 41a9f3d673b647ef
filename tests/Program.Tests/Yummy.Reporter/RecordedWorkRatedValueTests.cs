/*
 * Checks how recorded-work facts turn into a rate status, an amount and CSV rows. A fact builder
 * changes only the rate and its provenance. The projector's status and amount are tested directly.
 * Reports are then built in two ways, straight through the result builder or through the
 * application service with a fake source. Their CSV text is split into lines and compared by
 * position: the artifact marker comes first, then the header and the data rows.
 */
using Xunit;
using Yummy.Performance;
using Yummy.Reporter.Work;
using Yummy.Work;
using Yummy.Work.Reporting;

namespace Program.Tests;

/// <summary>
/// The rate status and amount the recorded-work CSVs print for each production line.
/// </summary>
public class RecordedWorkRatedValueTests
{
    /// <summary>
    /// The one work day that every fact, scope and context uses; each report's observed time is set
    /// one day after it.
    /// </summary>
    private static readonly DateTime Day = new(2026, 3, 2);
    /// <summary>
    /// Builds a fact with everything fixed except the rate and its provenance: identity numbers 7,
    /// 11 and 5, an aggregate source, and a quantity of 12.5 kg. A rate of 4.20 therefore gives
    /// 12.5 × 4.20 = 52.50 in every test below.
    /// </summary>
    private static RecordedWorkFact Fact(decimal? rate, WorkReportValueProvenance? provenance) => new(
        new RecordedWorkFactIdentity("FARM", 7, 11, 5, WorkSourceTable.Aggregate, "unit-1"), Day, "Jane Citizen", "Acme", "Strawberry", "kg",
        12.5m, 12.5m, null, null, 8m, 8m, "session", 0.5m, rate, 0, provenance, true, true, false, "BB", 2, "Picking", 9, "Block 9", []);

    [Fact]
    public void Recorded_work_rate_status_reads_approved_only_for_an_approved_or_agreed_rate()
    {
        // Status reads Approved only for session-approved or employment-agreement provenance. A
        // recorded session rate reads Not approved. With no rate the status is Not set and no
        // amount is worked out, whatever the provenance.
        var approved = RecordedWorkRatedValueProjector.Project(Fact(4.20m, WorkReportValueProvenance.SessionApproved));
        Assert.Equal("Approved", approved.RateStatus);
        // 12.5 kg at 4.20 makes 52.50, labelled as a direct unit-rate estimate; the enum is
        // compared through its name.
        Assert.Equal(52.50m, approved.CalculatedAmount);
        Assert.Equal("DirectUnitRateEstimate", approved.AmountBasis.ToString());
        Assert.Equal("Approved", RecordedWorkRatedValueProjector.Project(Fact(4.20m, WorkReportValueProvenance.EmploymentAgreement)).RateStatus);
        Assert.Equal("Not approved", RecordedWorkRatedValueProjector.Project(Fact(4.20m, WorkReportValueProvenance.SessionRecordedRate)).RateStatus);
        var unrated = RecordedWorkRatedValueProjector.Project(Fact(null, WorkReportValueProvenance.SessionApproved));
        Assert.Equal("Not set", unrated.RateStatus);
        Assert.Null(unrated.CalculatedAmount);
    }

    /// <summary>
    /// Builds a report result with the result builder alone, without a service or policy check. It
    /// uses an empty capability envelope, a one-day scope limited to 7 (the number the facts
    /// carry), and an intent whose only lens is the one asked for.
    /// </summary>
    private static RecordedWorkReportResult Result(WorkReportLens lens, params RecordedWorkFact[] facts)
    {
        var observed = new DateTimeOffset(Day.AddDays(1));
        var capabilities = new WorkReportCapabilityEnvelope(new WorkReportCapabilityContext("FARM", Day, Day, "work", "v1", observed), []);
        var factSet = new RecordedWorkFactSet(new RecordedWorkFactContext("FARM", Day, Day, "work", "v1", "hours-v1", observed),
            facts.Select(f => f with { HoursGrain = RecordedWorkFactProjector.HoursGrainWorkerSession }).ToArray());
        return RecordedWorkReportResultBuilder.Build(new RecordedWorkReportRequest(new RecordedWorkReportScope("FARM", Day, Day, [7]), lens),
            new WorkReportIntent(lens, [lens]), new RecordedWorkReportSourceResult(capabilities, factSet));
    }

    /// <summary>
    /// Splits the whole CSV text on CRLF. A file whose last row ends in CRLF therefore leaves an
    /// empty string after that row.
    /// </summary>
    private static string[] Lines(Stream stream) => new StreamReader(stream).ReadToEnd().Split("\r\n");

    [Fact]
    public async Task Labour_hire_invoice_breakdown_csv_prints_the_rated_line_after_its_metadata()
    {
        var lines = Lines(await LabourHireInvoiceBreakdownCsvReport.CreateAsync(Result(WorkReportLens.ContractorInvoice, Fact(4.20m, WorkReportValueProvenance.SessionApproved))));

        // The first line names the artifact and its version, ahead of the metadata lines.
        Assert.Equal("#artifact,labour-hire-invoice-breakdown-csv-v4", lines[0]);
        // The header is found by its first column rather than at a fixed index, and must equal the
        // report's own Headers joined by commas.
        Assert.Equal(string.Join(",", LabourHireInvoiceBreakdownCsvReport.Headers), lines.First(l => l.StartsWith("SourceStage,")));
        // In the data row the rate 4.20 is printed twice, and 12.5 × 4.20 prints as 52.500 with
        // three decimals. The two status flags are joined by a bare pipe here.
        Assert.Equal("RecordedWork,2026-03-02,FARM,7,Acme,BB,2,Picking,9,Block 9,Strawberry,kg,,4.20,4.20,SessionApproved,Approved,true,1,1,1,12.5,52.500,"
            + "DirectUnitRateEstimate,Estimate,ApprovalStateUnknown|PayIneligible,52.500,52.500,,", lines[7]);
    }

    [Fact]
    public async Task Worker_session_csv_prints_one_row_per_worker_session()
    {
        var lines = Lines(await RecordedWorkWorkerSessionCsvReport.CreateAsync(Result(WorkReportLens.ProductionDetail, Fact(4.20m, WorkReportValueProvenance.SessionApproved))));

        Assert.Equal("#artifact,recorded-work-worker-session-csv-v5", lines[0]);
        // In this report the header sits at a fixed index 6 and the single worker session at 7.
        Assert.Equal(string.Join(",", RecordedWorkWorkerSessionCsvReport.Headers), lines[6]);
        // The quantity prints as one phrase with its unit and product, and the flags are joined by
        // a spaced pipe. The JSON column is quoted, with its inner quotes doubled as CSV escaping
        // requires.
        Assert.StartsWith("2026-03-02,FARM,7,Acme,11,Jane Citizen,5,Aggregate,8,8,0.5,1,1,1,BB,Picking,Block 9,12.5 kgs Strawberry,4.20,Approved,52.500,"
            + "DirectUnitRateEstimate,Estimate,ApprovalStateUnknown | PayIneligible,52.500,52.500,true,true,false,\"[{\"\"UnitName\"\":\"\"Strawberry\"\"", lines[7]);
        // The empty string after the row shows the file ends in CRLF and holds no second session
        // row.
        Assert.Equal("", lines[8]);
    }

    /// <summary>
    /// One fake serves as both the report source and the organisation policy source. Every query
    /// returns the same prepared result whatever the scope or rate policy, and every organisation
    /// gets the Conservative policy.
    /// </summary>
    private sealed class Source(RecordedWorkReportSourceResult result) : IRecordedWorkReportSource, IRecordedWorkOrganisationPolicySource
    {
        public Task<RecordedWorkReportSourceResult> QueryAsync(RecordedWorkReportScope scope, RecordedWorkRateUsePolicy rateUsePolicy, CancellationToken cancellationToken = default)
            => Task.FromResult(result);
        public Task<RecordedWorkOrganisationPolicy> GetAsync(string orgCode, CancellationToken cancellationToken = default)
            => Task.FromResult(RecordedWorkOrganisationPolicy.Conservative(orgCode));
    }

    [Fact]
    public async Task Each_recorded_work_csv_of_the_catalogue_is_made_for_its_lens()
    {
        // Facts sent through the service are stamped with the worker-session grain here, the same
        // stamp Result applies for the direct builder.
        var jane = Fact(4.20m, WorkReportValueProvenance.SessionApproved) with { HoursGrain = RecordedWorkFactProjector.HoursGrainWorkerSession };
        // The second fact is a copy with the identity's employee and session numbers changed and
        // another name, so the two facts differ only as workers.
        var ann = jane with { Identity = jane.Identity with { EmployeeId = 12, SessionId = 6 }, EmployeeName = "Ann Smith" };
        var observed = new DateTimeOffset(Day.AddDays(1));
        var source = new Source(new RecordedWorkReportSourceResult(
            new WorkReportCapabilityEnvelope(new WorkReportCapabilityContext("FARM", Day, Day, "work", "v1", observed), []),
            new RecordedWorkFactSet(new RecordedWorkFactContext("FARM", Day, Day, "work", "v1", "hours-v1", observed), [jane, ann])));
        // The policy adapter's decision delegate allows every request. One fake answers both the
        // policy and the report queries, and delivery is capped at the default maximum byte count.
        var service = new RecordedWorkReportApplicationService(
            new RecordedWorkApplicationPolicyAdapter((_, _) => Task.FromResult(RecordedWorkApplicationPolicyDecision.Allowed), source),
            new RecordedWorkReportService(source), new RecordedWorkReportArtifactDeliveryPolicy(RecordedWorkReportArtifactDeliveryPolicy.DefaultMaximumBytes));
        var scope = new RecordedWorkReportScope("FARM", Day, Day, [7]);

        // All three catalogue artifacts are requested over the same scope; each one's lens comes
        // from its artifact id.
        var detail = await service.CreateArtifactAsync(new(scope, RecordedWorkReportArtifactId.RecordedWorkProductionDetail));
        var sessions = await service.CreateArtifactAsync(new(scope, RecordedWorkReportArtifactId.RecordedWorkWorkerSessionSummary));
        var invoice = await service.CreateArtifactAsync(new(scope, RecordedWorkReportArtifactId.LabourHireInvoiceBreakdown));

        // Production detail and the worker session summary both use the production detail lens,
        // with one row per worker (2 here).
        Assert.Equal((WorkReportLens.ProductionDetail, 2), (detail.Artifact.Descriptor.Lens, detail.Artifact.Descriptor.RowCount));
        Assert.Equal((WorkReportLens.ProductionDetail, 2), (sessions.Artifact.Descriptor.Lens, sessions.Artifact.Descriptor.RowCount));
        // Both workers' lines share one invoice row.
        Assert.Equal((WorkReportLens.ContractorInvoice, 1), (invoice.Artifact.Descriptor.Lens, invoice.Artifact.Descriptor.RowCount));
        var lines = Lines(detail.Artifact.Content);
        // The detail header sits at index 6, and the first worker's row follows. That row carries
        // the source unit, rate, provenance, status and 52.500.
        Assert.Equal(string.Join(",", RecordedWorkProductionDetailCsvReport.Headers), lines[6]);
        Assert.Equal("2026-03-02,FARM,7,Acme,11,Jane Citizen,5,Aggregate,unit-1,BB,2,Picking,9,Block 9,Strawberry,kg,12.5,12.5,,,true,8,8,0.5,4.20,SessionApproved,Approved,52.500,DirectUnitRateEstimate,Estimate,,", lines[7]);
        // The second worker's row comes next, with employee 12 and session 6.
        Assert.StartsWith("2026-03-02,FARM,7,Acme,12,Ann Smith,6,", lines[8]);
    }
}
