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
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.GetRequiredService<OrganisationSelectionState>().Select(farm);

        var module = Assert.Single(context.Services.GetServices<INorraRelModule>().OfType<NorraRelFarmModule>());
        var components = module.GetScreens().Select(screen => screen.ComponentType)
            .Concat(module.GetPages().Select(page => page.ComponentType)).ToList();
        Assert.Equal(9, components.Count);
        foreach (var type in components)
        {
            var rendered = context.Render(builder => { builder.OpenComponent(0, type); builder.CloseComponent(); });
            Assert.False(string.IsNullOrWhiteSpace(rendered.Markup), type.Name);
        }
    }
}
