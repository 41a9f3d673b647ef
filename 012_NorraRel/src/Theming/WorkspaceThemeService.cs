/*
 * Applies and saves the workspace colour theme through a browser JavaScript module.
 * EnsureInitializedAsync must run first: it stores the JS runtime, loads saved preferences from
 * the module and applies them without saving. SetThemeAsync and ToggleModeAsync change the key or
 * mode, then apply and save. ApplyAsync maps the current theme's appearance for the mode onto CSS
 * custom properties, sends them to the module and raises Changed. The module is imported once on
 * first use and released on disposal.
 */
using Microsoft.JSInterop;
using System.Collections.Generic;

namespace NorraRel.Theming;

public sealed class WorkspaceThemeService : IAsyncDisposable
{
    private const string ModulePath = "./_content/NorraRel/themeInterop.js";
    private IJSObjectReference? module;
    private IJSRuntime? jsRuntime;
    /// <summary>
    /// Set before the first await, so a second call during initialization returns at once while
    /// preferences are still loading.
    /// </summary>
    private bool initialized;
    private string currentThemeKey = WorkspaceThemeCatalog.Default.Key;
    /// <summary>
    /// Holds the enum's default value until saved preferences or a toggle set it.
    /// </summary>
    private ThemeMode currentMode;

    public IReadOnlyList<WorkspaceThemeDefinition> Themes => WorkspaceThemeCatalog.All;
    public WorkspaceThemeDefinition CurrentTheme => WorkspaceThemeCatalog.Get(currentThemeKey);
    public ThemeMode CurrentMode => currentMode;

    public event Action? Changed;

    public async Task EnsureInitializedAsync(IJSRuntime jsRuntime)
    {
        if (initialized)
        {
            return;
        }

        initialized = true;
        this.jsRuntime = jsRuntime;

        // The module may return null; the null-conditional reads below then leave key and mode
        // unchanged.
        var preferences = await (await GetModuleAsync()).InvokeAsync<ThemePreferences?>("getPreferences");
        if (!string.IsNullOrWhiteSpace(preferences?.ThemeKey))
        {
            // Stores the key of the theme the catalog returns, not the raw saved text.
            currentThemeKey = WorkspaceThemeCatalog.Get(preferences.ThemeKey).Key;
        }

        // Case-insensitive, so the lowercase "dark" saved by ApplyAsync parses back to
        // ThemeMode.Dark; missing or unparseable text keeps the current mode.
        if (Enum.TryParse<ThemeMode>(preferences?.Mode, true, out var mode))
        {
            currentMode = mode;
        }

        // No save here, so loading preferences never writes them back.
        await ApplyAsync(persist: false);
    }

    public async Task SetThemeAsync(string themeKey)
    {
        currentThemeKey = WorkspaceThemeCatalog.Get(themeKey).Key;
        await ApplyAsync(persist: true);
    }

    public async Task ToggleModeAsync()
    {
        // Dark becomes Light; any other mode becomes Dark.
        currentMode = currentMode == ThemeMode.Dark ? ThemeMode.Light : ThemeMode.Dark;
        await ApplyAsync(persist: true);
    }

    private async Task ApplyAsync(bool persist)
    {
        var module = await GetModuleAsync();
        var appearance = CurrentTheme.GetAppearance(currentMode);

        // Maps CSS custom property names to appearance values, which may be null; a key's name is
        // exactly the property name the module receives.
        var variables = new Dictionary<string, string?>
        {
            ["--theme-brand-icon"] = CurrentTheme.BrandIconCssValue,
            ["--theme-accent-icon"] = CurrentTheme.AccentIconCssValue,
            ["--theme-shell-background"] = appearance.Background,
            ["--theme-sidebar-background"] = appearance.Sidebar,
            ["--theme-topbar-background"] = appearance.TopBarBackground,
            ["--theme-hero-background"] = appearance.HeroBackground,
            ["--theme-hero-overlay"] = appearance.HeroGridLines,
            ["--theme-panel-background"] = appearance.ForecastBackground,
            ["--theme-card-background"] = appearance.ForecastSurface,
            ["--theme-card-raised-background"] = appearance.Card,
            ["--theme-card-soft-background"] = appearance.MetaChip,
            ["--theme-contrast-background"] = appearance.MetricPrimary,
            ["--theme-board-background"] = appearance.HeroMetricPrimary,
            ["--theme-border-soft"] = appearance.Line,
            ["--theme-border-strong"] = appearance.SubtleLine,
            ["--theme-border-contrast"] = appearance.SidebarLine,
            ["--theme-text-primary"] = appearance.Ink,
            ["--theme-text-secondary"] = appearance.Muted,
            ["--theme-text-muted"] = appearance.Faint,
            ["--theme-text-subtle"] = appearance.TopBarMeta,
            ["--theme-text-inverse"] = appearance.SidebarInk,
            ["--theme-accent"] = appearance.Accent,
            ["--theme-accent-hover"] = appearance.AccentStrong,
            ["--theme-accent-soft"] = appearance.SidebarAccent,
            ["--theme-accent-soft-ink"] = appearance.SelectionBackground,
            ["--theme-accent-wash"] = appearance.NavActiveBackground,
            ["--theme-shadow-card"] = appearance.ShadowSoft,
            ["--theme-shadow-hero"] = appearance.ShadowStrong,
            ["--theme-shadow-strong"] = appearance.ShadowBloom,
            ["--theme-focus-ring"] = appearance.Glow
        };

        // The mode is sent in lowercase, e.g. ThemeMode.Light becomes "light".
        await module.InvokeVoidAsync(
            "applyTheme",
            new ThemeApplyRequest(CurrentTheme.Key, CurrentMode.ToString().ToLowerInvariant(), variables));

        // Only the user-driven changes save.
        if (persist)
        {
            await module.InvokeVoidAsync(
                "savePreferences",
                new ThemePreferences(CurrentTheme.Key, CurrentMode.ToString().ToLowerInvariant()));
        }

        // Raised after applying and saving, so handlers read the new CurrentTheme and CurrentMode.
        Changed?.Invoke();
    }

    private async Task<IJSObjectReference> GetModuleAsync()
    {
        if (jsRuntime is null)
        {
            // Reached when EnsureInitializedAsync has not yet stored a runtime.
            throw new InvalidOperationException("WorkspaceThemeService must be initialized before use.");
        }

        // Imported on the first call and reused afterwards.
        module ??= await jsRuntime.InvokeAsync<IJSObjectReference>("import", ModulePath);
        return module;
    }

    public async ValueTask DisposeAsync()
    {
        // The module exists only if something used it; the runtime itself is not released here.
        if (module is not null)
        {
            await module.DisposeAsync();
        }
    }

    private sealed record ThemeApplyRequest(
        string ThemeKey,
        string Mode,
        IReadOnlyDictionary<string, string?> CssVariables);

    /// <summary>
    /// Same key-and-mode pair is read by getPreferences and written by savePreferences.
    /// </summary>
    private sealed record ThemePreferences(string ThemeKey, string Mode);
}
