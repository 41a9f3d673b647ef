using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NorraRel.Dashboard.Contracts;
using NorraRel.Farm.Registration;
using NorraRel.Services;
using Talredex.Central;
using Xunit;

namespace Program.Tests;

/// <summary>
/// The farm screens and dashboard pages that the module declares, resolved and rendered through
/// the registrations of AddNorraRelFarmModule alone.
/// </summary>
public class FarmModuleTests
{
    [Fact]
    public async Task AddNorraRelFarmModule_DeclaresTheFarmScreensAndPages_AndEachRenders()
    {
        var farm = new OrgSumm("FARM1", "Farm One", "F1", "FarmDb");
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, farm);
        context.Services.AddNorraRelFarmModule();
        // Loose mode lets screens make JavaScript calls the test has not set up, so a render never
        // fails on an unplanned interop call.
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        // The farm is selected before any render, so screens show "Farm One" rather than a
        // no-organisation state.
        context.Services.GetRequiredService<OrganisationSelectionState>().Select(farm);

        // Exactly one farm module must be registered; registering it twice fails here.
        var module = Assert.Single(context.Services.GetServices<INorraRelModule>().OfType<NorraRelFarmModule>());
        // What each shows from the chosen farm and the module's own services, with no host's.
        var expected = new Dictionary<string, string>
        {
            ["FarmOverview"] = "Farm One: organisation and farm-level operational metrics",
            ["BlocksSetup"] = "Block setup loading is not implemented for this host yet.",
            ["PeopleGroups"] = "\"Created date\" has no data source in this host.",
            ["Employment"] = "Bulk employment is unavailable in this host.",
            ["PickingSessionsContent"] = "Loaded 0 Picking sessions.",
            ["Production"] = "<h1 b-mdv7wjxkqv>Production</h1><p b-mdv7wjxkqv>Ready.</p>",
            ["PickingResourcesContent"] = "Loaded through the current authenticated session for Farm One.",
            ["PickingHistorySyncContent"] = "Picking history cache is not implemented for this host yet.",
            ["PickingHistoryReportsContent"] = "Picking history cache is not implemented for this host yet.",
        };
        var components = module.GetScreens().Select(screen => screen.ComponentType)
            .Concat(module.GetPages().Select(page => page.ComponentType)).ToList();
        // Both name lists are sorted, so the order of screens and pages is free. A screen added
        // without an expected entry fails here rather than as a missing key below.
        Assert.Equal(expected.Keys.Order(), components.Select(type => type.Name).Order());
        foreach (var type in components)
        {
            // Component types are only known at run time, so each one is rendered through a
            // builder rather than a generic Render call.
            var rendered = context.Render(builder => { builder.OpenComponent(0, type); builder.CloseComponent(); });
            Assert.Contains(expected[type.Name], rendered.Markup);
        }
    }
}
