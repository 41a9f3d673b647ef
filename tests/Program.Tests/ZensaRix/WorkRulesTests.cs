using Microsoft.Extensions.DependencyInjection;
using Talredex.Client;
using Talredex.Client.Login;
using Talredex.Client.Workplace;
using Talredex.Security;
using Xunit;
using Yummy.App;
using Yummy.Central;
using Yummy.Employees;
using Yummy.Hardware;
using Yummy.List;
using Yummy.Packing.PunnetIssue;
using Yummy.Picking;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Work.Hosts;
using ZensaRix.Work.LabourReports;

namespace Program.Tests;

/// <summary>
/// The rules under 004's Work screens that run without WPF: timesheet record editing, the
/// container quantity label, the punnet issue week set-up and the Host farms screen's sessions.
/// </summary>
public class WorkRulesTests
{
    /// <summary>
    /// Builds one record view model from one record, with its employee and activity, through the
    /// same FromRecords path the screen uses.
    /// </summary>
    static TimesheetRecordVM Record(DateTimeOffset start, DateTimeOffset? finish, float lunch = 0)
    {
        var record = new TimesheetRecord(7, 101, start.Date, start, finish, lunch, 3, null, "ST1", false);
        var employee = new EmployeeSummary(101, "Ann", "Lee", "", true, 5);
        var activity = new TimesheetActivity(3, null, "Pruning", 1, "S", null, false, false, null, false);
        return TimesheetRecordVM.FromRecords([record], [employee], [], [activity], []).Single();
    }

    [Fact]
    public void Timesheet_record_edit_saves_times_on_the_record_date_and_cancel_puts_them_back()
    {
        var start = new DateTimeOffset(2026, 3, 2, 7, 0, 0, TimeSpan.Zero);
        var vm = Record(start, start.AddHours(9), 0.5f);
        // 07:00 to 16:00 is 9 hours, less 0.5 lunch.
        Assert.Equal(8.5, vm.HoursWorked, 3);

        vm.IsEditing = true;
        // The finish is typed on today's date, but Save is expected to put it on the record's own
        // date.
        vm.FinishTime = DateTime.Today.AddHours(15);   // typed as a time of day
        var (success, evt) = vm.Save();
        Assert.True(success);
        Assert.Equal(new DateTime(2026, 3, 2, 15, 0, 0), evt!.FinishTime);
        Assert.Equal(7, evt.TimesheetRecordId);

        vm.StartTime = DateTime.Today.AddHours(16);    // after the finish
        // A start after the finish fails to save. CancelEdit then restores the saved start.
        Assert.False(vm.Save().success);
        vm.CancelEdit();
        Assert.Equal(new DateTime(2026, 3, 2, 7, 0, 0), vm.StartTime);
    }

    [Fact]
    public void Deleted_timesheet_record_can_be_restored_once_and_again_after_a_failed_restore()
    {
        var start = new DateTimeOffset(2026, 3, 2, 7, 0, 0, TimeSpan.Zero);
        var vm = Record(start, start.AddHours(8));
        Assert.False(vm.CanRestore);

        Assert.Equal(7, vm.Delete().TimesheetRecordId);
        Assert.True(vm.CanRestore);
        // BeginRestore disables a second restore until the outcome is reported.
        var command = vm.BeginRestore();
        Assert.False(vm.CanRestore);
        vm.RestoreFailed();
        Assert.True(vm.CanRestore);

        vm.BeginRestore();
        // The command from the first BeginRestore is accepted here, and success clears Deleted and
        // leaves restore disabled.
        vm.RestoreSucceeded(command.Accept());
        Assert.False(vm.Deleted);
        Assert.False(vm.CanRestore);
    }

    [Fact]
    public void Container_quantity_label_holds_type_basis_and_quantity_and_rejects_values_past_its_width()
    {
        // The three arguments are expected to become the label value "0C20z", typed as a container
        // quantity barcode.
        var label = ContainerQuantity.MakeContainerQuantityLabel(12, 2, 61);
        Assert.Equal(BarcodeType.ContainerQuantity, label.Type);
        Assert.Equal("0C20z", label.Value);
        // A value too large for its field width throws OverflowException rather than being cut
        // short.
        Assert.Throws<OverflowException>(() => ContainerQuantity.MakeContainerQuantityLabel(3844, 1, 1));
    }

    [Fact]
    public void Punnet_issue_week_takes_the_employees_with_events_and_the_seven_days()
    {
        var week = YummyWeek.FromDate(new DateTime(2026, 3, 4));
        var punnet = new PunnetType(3, "250g", "250G", 250, 15, false, 1);
        var events = new[] { new PackingPunnet(Guid.NewGuid(), 20, week.StartDate.AddDays(1), "u", 3, 40, false, false, null) };
        var employees = new[] { new EmployeeSummary(10, "A", "B", "", true, 1), new EmployeeSummary(20, "C", "D", "", true, 1) };

        // Only employee 20 has an event and only punnet type 3 is used, so the other employee and
        // the 500g type are left out.
        var config = PissuTools.ScanForConfig(week, employees, [punnet, new PunnetType(4, "500g", "500G", 500, 8, false, 2)], events);

        Assert.Equal([20], config.Packers.Select(a => a.EmployeeId));
        Assert.Equal([3], config.PunnetTypes.Select(a => a.PunnetTypeId));
        Assert.Equal(7, config.DaySet.Length);
        Assert.Equal(week.StartDate.Date, config.DaySet[0]);
    }

    [Fact]
    public void Labour_report_csv_skips_metadata_and_fills_the_rows_by_column_name()
    {
        // Laid out as 010's host labour reconciliation CSV writes it.
        var csv = "#artifact,host-labour-reconciliation-csv-v3\r\n#org,FARM\r\n"
            + "WorkDate,HostOrgCode,ContractorId,ContractorName,ComparisonKey,ActivityName,LocationName,HostRates,PayslipDifference,Status\r\n"
            + "2024-07-02,HOST,7,\"Acme, Inc\",k1,Picking,Block 9,25|27.5,-2,Different\r\n"
            + "2024-07-03,HOST,8,Beta,k2,Pruning,,,,Match\r\n";

        // Lines starting with '#' are skipped, and the header row sets which column fills which
        // property. The quoted "Acme, Inc" stays one field.
        var rows = LabourReportCsv.Read<LabourReportRow>(new StringReader(csv));

        Assert.Equal(2, rows.Count);
        Assert.Equal((new DateTime(2024, 7, 2), 7, "Acme, Inc", "Picking", "Block 9", "25|27.5", -2m, "Different"),
            (rows[0].WorkDate, rows[0].ContractorId, rows[0].ContractorName, rows[0].Activity, rows[0].Location, rows[0].HostRatesDisplay, rows[0].PayslipDifference, rows[0].ComparisonStatus));
        // An empty location reads as an empty string, while an empty payslip difference reads as
        // null.
        Assert.Equal(("Pruning", "", null, "Match"), (rows[1].Activity, rows[1].Location, rows[1].PayslipDifference, rows[1].ComparisonStatus));
    }

    [Fact]
    public async Task Host_farm_sessions_with_no_employer_chosen_list_only_the_users_employers()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (client, session) = await api.StandIns.ReadyAsync();
        using var _ = client;
        var talredex = client.GetRequiredService<ITalredexCommanderFactory>().Create(session).ApiClient;
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        // The Host farms screen's query as FarmAppService builds it, for a user of the given employer.
        HostedWorkScreenQuery For(int employerId) => new(new Yummy.Client.Central.OrganisationWebQuery(api.Client), new WorkerWebQuery(talredex), new WorkplaceWebQueryFactory(talredex),
            new FarmAppSettings(org, null!, null!, "office", "", null!, null!, "", api.Logger, null!,
                new ClientAppInfoService(new WappUser("1", "grower@farm.test", "", "", [], [], [new UserClaim("EmployerId", employerId.ToString())]), null!, "BERRY1", "")));
        // For builds the Host farms query for a user whose only employer is the given EmployerId
        // claim. No employer is chosen on the screen.
        var (start, end) = (new DateTime(2026, 1, 5), new DateTime(2026, 1, 11));

        // HILL2's sessions that week are employer 7's.
        Assert.Equal([4001, 4003], (await For(7).GetSessionCandidates("HILL2", start, end)).Value.Select(c => c.SessionId ?? 0).Order());
        // A user of employer 9 sees none of HILL2's sessions that week, since all of them belong
        // to employer 7.
        Assert.Empty((await For(9).GetSessionCandidates("HILL2", start, end)).Value);
    }
}
