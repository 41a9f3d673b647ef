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
    private static readonly DateTime Day = new(2026, 3, 2);
    private static RecordedWorkFact Fact(decimal? rate, WorkReportValueProvenance? provenance) => new(
        new RecordedWorkFactIdentity("FARM", 7, 11, 5, WorkSourceTable.Aggregate, "unit-1"), Day, "Jane Citizen", "Acme", "Strawberry", "kg",
        12.5m, 12.5m, null, null, 8m, 8m, "session", 0.5m, rate, 0, provenance, true, true, false, "BB", 2, "Picking", 9, "Block 9", []);

    [Fact]
    public void Recorded_work_rate_status_reads_approved_only_for_an_approved_or_agreed_rate()
    {
        var approved = RecordedWorkRatedValueProjector.Project(Fact(4.20m, WorkReportValueProvenance.SessionApproved));
        Assert.Equal("Approved", approved.RateStatus);
        Assert.Equal(52.50m, approved.CalculatedAmount);
        Assert.Equal("DirectUnitRateEstimate", approved.AmountBasis.ToString());
        Assert.Equal("Approved", RecordedWorkRatedValueProjector.Project(Fact(4.20m, WorkReportValueProvenance.EmploymentAgreement)).RateStatus);
        Assert.Equal("Not approved", RecordedWorkRatedValueProjector.Project(Fact(4.20m, WorkReportValueProvenance.SessionRecordedRate)).RateStatus);
        var unrated = RecordedWorkRatedValueProjector.Project(Fact(null, WorkReportValueProvenance.SessionApproved));
        Assert.Equal("Not set", unrated.RateStatus);
        Assert.Null(unrated.CalculatedAmount);
    }
}
