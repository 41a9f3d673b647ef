/*
 * Renders the people groups page in bUnit with two group definitions, each fed by a one-row
 * source, then drives it as a user would. The test fills in a missing email and saves it, then
 * searches for a super fund and applies it to the selected employee. The field writer and fund
 * editor doubles record what the page sends, so the test can assert the exact write and the exact
 * fund set.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Pages;
using NorraRel.Farm.Registration;
using NorraRel.Farm.Services;
using NorraRel.Services;
using Talredex.Central;
using Xunit;
using Yummy.Employees.Groups;

namespace Program.Tests;

/// <summary>
/// The people groups page with the module's catalog, visibility and badges over doubles of the
/// host's group sources, field writer and fund editor.
/// </summary>
public class PeopleGroupsPageTests
{
    private static readonly OrgSumm Farm = new("FARM1", "Farm One", "F1", "FarmDb");

    [Fact]
    public async Task PeopleGroups_WritesAMissingEmailAndSetsASuperFund()
    {
        var writer = new FieldWriter();
        var funds = new FundEditor();
        // The shared test host adds the Work module and platform services; the farm module's
        // people group services are registered by hand below.
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, Farm);
        context.Services.AddSingleton(PeopleGroupDefinitions.MissingEmail);
        context.Services.AddSingleton(PeopleGroupDefinitions.MissingSuperFund);
        context.Services.AddScoped<IPeopleGroupCatalog, PeopleGroupCatalog>();
        context.Services.AddScoped<IPeopleGroupVisibility, PeopleGroupVisibility>();
        context.Services.AddScoped<IPeopleGroupBadgeQuery, PeopleGroupBadgeQuery>();
        context.Services.AddSingleton<IPeopleGroupsRefresh, NoOpPeopleGroupsRefresh>();
        // Each source answers only for its own group id and always lists its one row, with a count
        // of 1.
        context.Services.AddSingleton<IPeopleGroupSource>(new Source(PeopleGroupDefinitions.MissingEmailId,
            new MissingEmailRow(5, "Ann", "Lee", "", "Labour Co", "", null, "021")));
        context.Services.AddSingleton<IPeopleGroupSource>(new Source(PeopleGroupDefinitions.MissingSuperFundId,
            new MissingSuperFundRow(6, "Bob", "Ng", "", "Labour Co", "", null, "", "", "", "", "Missing")));
        context.Services.AddSingleton<IPeopleGroupFieldWriter>(writer);
        context.Services.AddSingleton<IPeopleGroupFundEditor>(funds);
        // Selecting the farm before rendering gives the page an organisation on its first load.
        context.Services.GetRequiredService<OrganisationSelectionState>().Select(Farm);

        var page = context.Render<PeopleGroups>();
        // The page does not finish loading at once, so the test waits until the cohort shows in
        // the markup.
        page.WaitForAssertion(() => Assert.Contains("Missing email", page.Markup));
        page.FindAll(".people-groups-cohorts button").Single(button => button.TextContent.StartsWith("Missing email")).Click();
        // WaitForElement waits for the email input to appear after the cohort is chosen; the save
        // bar then holds a single button.
        page.WaitForElement("input[type=email]").Change("ann@example.com");
        page.FindAll(".people-groups-savebar button").Single().Click();

        // Employee 5 is the id on Ann's row, and the field is named "email".
        page.WaitForAssertion(() => Assert.Equal(new PeopleGroupFieldWrite(5, "email", "ann@example.com"), Assert.Single(writer.Writes)));

        page.FindAll(".people-groups-cohorts button").Single(button => button.TextContent.StartsWith("Super fund")).Click();
        page.WaitForAssertion(() => Assert.Contains("Bob", page.Markup));
        // Clicking Bob's row selects him, so the fund applied below targets employee 6.
        page.FindAll("tbody tr").Single(row => row.TextContent.Contains("Bob")).Click();
        page.Find(".people-groups-fundsearch input[type=text]").Change("Aus");
        page.FindAll(".people-groups-fundsearch button").Single(button => button.TextContent == "Search").Click();
        // The fund editor double returns the same one option for any text; changing its radio to
        // "on" picks it.
        page.WaitForElement(".people-groups-fundoptions input[type=radio]").Change("on");
        page.FindAll(".people-groups-fundapply").Single(button => button.TextContent.Contains("Set fund")).Click();

        page.WaitForAssertion(() => Assert.Single(funds.Sets));
        Assert.Equal([6], funds.Sets[0].EmployeeIds);
        Assert.Equal("USI123", funds.Sets[0].Usi);
    }

    /// <summary>Stands in for the host's FmsWebGroupSource of one group.</summary>
    private sealed class Source(string groupId, IPeopleGroupMember row) : IPeopleGroupSource
    {
        public string GroupId => groupId;

        public Task<PeopleGroupListResult> ListAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PeopleGroupListResult([row]));

        public Task<PeopleGroupCountResult> CountAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PeopleGroupCountResult(1, DateTimeOffset.Now));
    }

    /// <summary>Stands in for the host's FmsPeopleGroupFieldWriter.</summary>
    private sealed class FieldWriter : IPeopleGroupFieldWriter
    {
        public List<PeopleGroupFieldWrite> Writes { get; } = [];
        public bool CanWrite => true;

        public Task<IReadOnlyList<PeopleGroupWriteResult>> WriteAsync(IReadOnlyList<PeopleGroupFieldWrite> writes, CancellationToken cancellationToken = default)
        {
            Writes.AddRange(writes);
            // Reports success for every write, under the write's employee id.
            return Task.FromResult<IReadOnlyList<PeopleGroupWriteResult>>(writes.Select(write => new PeopleGroupWriteResult(write.EmployeeId, true)).ToArray());
        }
    }

    /// <summary>Stands in for the host's FmsPeopleGroupFundEditor.</summary>
    private sealed class FundEditor : IPeopleGroupFundEditor
    {
        public List<(int[] EmployeeIds, string Usi)> Sets { get; } = [];
        public bool CanEdit => true;

        public Task<PeopleGroupFundSearchResult> SearchFundsAsync(string text, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PeopleGroupFundSearchResult([new PeopleGroupFundOption("USI123", "Aus Super", null, "Valid")]));

        public Task<PeopleGroupFundSetResult> SetFundAsync(IReadOnlyCollection<int> employeeIds, string usi, CancellationToken cancellationToken = default)
        {
            // ToArray copies the ids, so later changes to the page's collection do not alter what
            // was recorded.
            Sets.Add((employeeIds.ToArray(), usi));
            return Task.FromResult(new PeopleGroupFundSetResult(true, employeeIds.Count));
        }

        public Task<PeopleGroupFundSetResult> ApplyEmployerDefaultFundAsync(IReadOnlyCollection<int> employeeIds, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PeopleGroupFundSetResult(true, employeeIds.Count));
    }
}
