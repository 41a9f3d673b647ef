using System.Text.Json.Nodes;
using Xunit;
using Yummy.Client.Central;
using Yummy.Client.DataStore;
using Yummy.Client.Employees;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Types;
using ZensaRix.App;

namespace Program.Tests;

/// <summary>
/// 004's express page as FarmAppService composes it, on a farm message stream whose command client
/// posts to the farm API stand-in (as MessageConfig registers it).
/// </summary>
public class ExpressPageTests
{
    static ExpressViewModel Page(FarmApiSession session)
    {
        var stream = new Mediator("BERRY1", "grower@farm.test", "office", session.Logger);
        CentralMessageConfig.RegisterConsumers(stream, new CommandWebClient(session.Client));
        return new ExpressViewModel(null!, stream, null!, null!)
        {
            SelectedContractor = Contractor.CreateEmpty(3, "Acme Labour"),
            SelectedRecruiter = Contractor.CreateEmptyRecruiter(9, "Backpacker Jobs"),
            FirstName = " Ann ",
            LastName = "Lee",
            PassportNumber = "PA123",
        };
    }

    /// <summary>Runs Create and waits for the page's answer.</summary>
    static async Task<string?> Create(ExpressViewModel page)
    {
        var answered = new TaskCompletionSource<string?>();
        page.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(page.Message) && page.Message != "Saving...") answered.TrySetResult(page.Message);
        };
        Assert.True(page.CreateCommand.CanExecute());
        page.CreateCommand.Execute();
        return await answered.Task.WaitAsync(TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task Create_sends_the_new_employee_for_the_chosen_contractor_to_the_server()
    {
        await using var session = await FarmApiSession.StartAsync();
        var page = Page(session);
        // The employee list as its sync round keeps it.
        var employees = new EmployeeDataStore(session.DbPath, session.Logger);
        var sync = new FreshEmployeeSyncSlave(employees, new EmployeeMemoryStore(), session.Client, new EmployeeSummarySyncBatchWebQuery(session.Client), session.Logger, TimeSpan.FromDays(1), TimeSpan.FromMinutes(5), "Employees");
        Assert.True((await sync.PullChanges()).Success);

        Assert.Equal("Sent Ann Lee", await Create(page));

        var posted = Assert.Single(session.StandIns.Api.AppCommands);
        Assert.Equal("CreateExpressEmployeeCommand", (string?)posted["commandType"]);
        var carried = JsonNode.Parse((string)posted["data"]!)!;
        Assert.Equal(("Ann", "Lee", 3, 9, "PA123"), ((string?)carried["firstName"], (string?)carried["lastName"],
            (int)carried["contractorId"]!, (int?)carried["recruiterId"], (string?)carried["passportNumber"]));
        // The person is cleared for the next one; the contractor stays chosen.
        Assert.Null(page.FirstName);
        Assert.False(page.CreateCommand.CanExecute());
        Assert.Equal(3, page.SelectedContractor!.Id);
        // The next sync round brings the new person into the list.
        var next = await sync.PullChanges();
        Assert.True(next.Success, next.Message);
        Assert.Contains(await employees.GetAllAsync(), e => (e.FirstName, e.LastName, e.ContractorId) == ("Ann", "Lee", 3));
    }

    [Fact]
    public async Task A_failed_send_keeps_the_entry_and_says_why()
    {
        await using var session = await FarmApiSession.StartAsync();
        var page = Page(session);
        await session.StandIns.StopApiAsync();

        Assert.False(string.IsNullOrWhiteSpace(await Create(page)));

        Assert.Equal(" Ann ", page.FirstName);
        Assert.True(page.CreateCommand.CanExecute());
    }
}
