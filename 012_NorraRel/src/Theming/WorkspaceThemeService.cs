using Microsoft.JSInterop;
using System.Collections.Generic;

namespace NorraRel.Theming;

/// <summary>
/// Keeps the chosen theme and light or dark mode, pushes them to the page through a JS module and
/// raises Changed after every apply.
/// </summary>
public sealed class WorkspaceThemeService : IAsyncDisposable
{
    private const string ModulePath = "./_content/NorraRel/themeInterop.js";
    private IJSObjectReference? module;
    private IJSRuntime? jsRuntime;
    private bool initialized;
    private string currentThemeKey = WorkspaceThemeCatalog.Default.Key;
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

        // Set before the awaits, so a second caller returns at once even while the first is still
        // loading preferences.
        initialized = true;
        this.jsRuntime = jsRuntime;

        // jsRuntime must be stored above first, or GetModuleAsync throws.
        var preferences = await (await GetModuleAsync()).InvokeAsync<ThemePreferences?>("getPreferences");
        if (!string.IsNullOrWhiteSpace(preferences?.ThemeKey))
        {
            // Passing the saved key through Get and keeping its Key means the stored key is
            // replaced by whatever Get resolves it to.
            currentThemeKey = WorkspaceThemeCatalog.Get(preferences.ThemeKey).Key;
        }

        // Case-insensitive, so "dark" from storage parses; a missing or unknown mode leaves
        // currentMode at its default value.
        if (Enum.TryParse<ThemeMode>(preferences?.Mode, true, out var mode))
        {
            currentMode = mode;
        }

        // Restoring what was read back does not write it again.
        await ApplyAsync(persist: false);
    }

    public async Task SetThemeAsync(string themeKey)
    {
        currentThemeKey = WorkspaceThemeCatalog.Get(themeKey).Key;
        await ApplyAsync(persist: true);
    }

    public async Task ToggleModeAsync()
    {
        // Any mode other than Dark becomes Dark.
        currentMode = currentMode == ThemeMode.Dark ? ThemeMode.Light : ThemeMode.Dark;
        await ApplyAsync(persist: true);
    }

    private async Task ApplyAsync(bool persist)
    {
        var module = await GetModuleAsync();
        // The same theme gives different colours for each mode, so the appearance is picked per
        // mode.
        var appearance = CurrentTheme.GetAppearance(currentMode);

        // Keys are the CSS custom property names the page reads; values may be null.
        var variables = new Dictionary<string, string?>
        {
            ["--theme-brand-icon"] = CurrentTheme.BrandIconCssValue,
            ["--theme-accent-icon"] = CurrentTheme.AccentIconCssValue,
            ["--theme-shell-background"] = appearance.ShellBackground,
            ["--theme-sidebar-background"] = appearance.SidebarBackground,
            ["--theme-topbar-background"] = appearance.TopbarBackground,
            ["--theme-hero-background"] = appearance.HeroBackground,
            ["--theme-hero-overlay"] = appearance.HeroOverlay,
            ["--theme-panel-background"] = appearance.PanelBackground,
            ["--theme-card-background"] = appearance.CardBackground,
            ["--theme-card-raised-background"] = appearance.CardRaisedBackground,
            ["--theme-card-soft-background"] = appearance.CardSoftBackground,
            ["--theme-contrast-background"] = appearance.ContrastBackground,
            ["--theme-board-background"] = appearance.BoardBackground,
            ["--theme-border-soft"] = appearance.BorderSoft,
            ["--theme-border-strong"] = appearance.BorderStrong,
            ["--theme-border-contrast"] = appearance.BorderContrast,
            ["--theme-text-primary"] = appearance.TextPrimary,
            ["--theme-text-secondary"] = appearance.TextSecondary,
            ["--theme-text-muted"] = appearance.TextMuted,
            ["--theme-text-subtle"] = appearance.TextSubtle,
            ["--theme-text-inverse"] = appearance.TextInverse,
            ["--theme-accent"] = appearance.Accent,
            ["--theme-accent-hover"] = appearance.AccentHover,
            ["--theme-accent-soft"] = appearance.AccentSoft,
            ["--theme-accent-soft-ink"] = appearance.AccentSoftInk,
            ["--theme-accent-wash"] = appearance.AccentWash,
            ["--theme-shadow-card"] = appearance.ShadowCard,
            ["--theme-shadow-hero"] = appearance.ShadowHero,
            ["--theme-shadow-strong"] = appearance.ShadowStrong,
            ["--theme-focus-ring"] = appearance.FocusRing
        };

        await module.InvokeVoidAsync(
            "applyTheme",
            new ThemeApplyRequest(CurrentTheme.Key, CurrentMode.ToString().ToLowerInvariant(), variables));

        if (persist)
        {
            await module.InvokeVoidAsync(
                "savePreferences",
                new ThemePreferences(CurrentTheme.Key, CurrentMode.ToString().ToLowerInvariant()));
        }

        // Raised after the page is updated and, when asked, the choice saved.
        Changed?.Invoke();
    }

    private async Task<IJSObjectReference> GetModuleAsync()
    {
        if (jsRuntime is null)
        {
            throw new InvalidOperationException("WorkspaceThemeService must be initialized before use.");
        }

        // The module is imported once and reused for the life of the service.
        module ??= await jsRuntime.InvokeAsync<IJSObjectReference>("import", ModulePath);
        return module;
    }

    public async ValueTask DisposeAsync()
    {
        // Never imported if the service was never used, so there is nothing to release.
        if (module is not null)
        {
            await module.DisposeAsync();
        }
    }

    private sealed record ThemeApplyRequest(
        string ThemeKey,
        string Mode,
        IReadOnlyDictionary<string, string?> CssVariables);

    private sealed record ThemePreferences(string ThemeKey, string Mode);
}
