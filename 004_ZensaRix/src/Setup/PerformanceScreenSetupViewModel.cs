/*
 * A setup page that edits the performance screen configuration as a draft. The constructor starts
 * from the full profile until LoadAsync reads the settings effective today. ApplyDraft rebuilds
 * the Sections and loads a normalized configuration into each of them. Sections call DraftChanged
 * on edits, which rebuilds the draft from the saved baseline plus each section's values and
 * recomputes the matching profile and the dirty state. Save goes through SaveAndVerifyAsync, and
 * on success the draft becomes the new baseline.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Types;
using ZensaRix.Performance;

namespace ZensaRix.Setup;

public sealed class PerformanceScreenSetupViewModel : NavigationViewModelBase, ISetupPage
{
    private readonly IAppSettingsQuery settingsQuery;
    private readonly PerformanceScreenConfigurationPersistence persistence;
    /// <summary>
    /// This is the baseline: IsDirty compares drafts against it, Revert restores it, and BuildDraft
    /// starts from a clone of it.
    /// </summary>
    private PerformanceScreenConfiguration savedConfiguration;
    /// <summary>
    /// Set while the draft is rebuilt or the profile is chosen in code, so that the SelectedProfile
    /// setter and DraftChanged do not react to those changes.
    /// </summary>
    private bool isApplyingDraft;
    private bool isLoading;
    private bool isDirty;
    private string message;
    private string profileStatus;
    private PerformanceConfigurationProfile selectedProfile;
    private IPerformanceScreenSetupSection selectedSection;

    public PerformanceScreenSetupViewModel(IAppSettingsQuery settingsQuery, IMessageStream messageStream)
    {
        this.settingsQuery = settingsQuery;
        // Saves are queued through SendAsync and verified with ReadConfigurationAsync, the same
        // reader that LoadAsync uses.
        persistence = new(
            messageStream.SendAsync,
            ReadConfigurationAsync);
        Profiles = new(PerformanceConfigurationProfiles.All);
        Sections = [];
        SaveCommand = new(ExecuteSave, CanSave);
        RevertCommand = new(ExecuteRevert, CanRevert);
        RestoreDefaultsCommand = new(ExecuteRestoreDefaults, CanChange);
        // The full profile gives the page sections to show before anything has been loaded.
        savedConfiguration = PerformanceScreenConfigurationModel.FullProfile();
        ApplyDraft(savedConfiguration);
    }

    public override string Title => "Performance screens";
    public ObservableCollection<PerformanceConfigurationProfile> Profiles { get; }
    public ObservableCollection<IPerformanceScreenSetupSection> Sections { get; }
    public DelegateCommand SaveCommand { get; }
    public DelegateCommand RevertCommand { get; }
    public DelegateCommand RestoreDefaultsCommand { get; }

    public bool IsLoading
    {
        get => isLoading;
        private set
        {
            // CanChange depends on IsLoading, so all three commands are disabled while loading or
            // saving.
            SetProperty(ref isLoading, value);
            RaiseCommandStates();
        }
    }

    public bool IsDirty
    {
        get => isDirty;
        private set
        {
            SetProperty(ref isDirty, value);
            RaiseCommandStates();
        }
    }

    public string Message
    {
        get => message;
        private set => SetProperty(ref message, value);
    }

    public string ProfileStatus
    {
        get => profileStatus;
        private set => SetProperty(ref profileStatus, value);
    }

    public PerformanceConfigurationProfile SelectedProfile
    {
        get => selectedProfile;
        set
        {
            // SetProperty returns false when the value is unchanged. A profile is applied only
            // when the user selects it, not during isApplyingDraft, and not for null, which means
            // the draft matches no profile.
            if (!SetProperty(ref selectedProfile, value) || isApplyingDraft || value is null)
                return;
            // ApplyDraft matches the new draft back to a profile; isApplyingDraft stops that from
            // re-entering this setter.
            ApplyDraft(value.CreateConfiguration());
            Message = $"{value.Title} profile applied to this draft. Select Save to activate it.";
        }
    }

    public IPerformanceScreenSetupSection SelectedSection
    {
        get => selectedSection;
        set => SetProperty(ref selectedSection, value);
    }

    public async Task LoadAsync()
    {
        IsLoading = true;
        Message = "Loading performance screen settings...";
        try
        {
            var result = await ReadConfigurationAsync(DateTime.Today);
            if (result.SuccessWithValue)
            {
                savedConfiguration = PerformanceScreenConfigurationModel.Normalize(result.Result);
                // Setting the baseline before ApplyDraft makes the loaded draft compare equal to
                // it, so IsDirty becomes false.
                ApplyDraft(savedConfiguration);
                Message = null;
            }
            else
            {
                Message = $"Could not load performance screen settings: {result.Message}";
            }
        }
        catch (Exception ex)
        {
            Message = $"Could not load performance screen settings: {ex.Message}";
        }
        finally
        {
            IsLoading = false;
        }
    }

    private bool CanChange() => !IsLoading;
    private bool CanSave() => CanChange() && IsDirty;
    private bool CanRevert() => CanChange() && IsDirty;

    private async void ExecuteSave()
    {
        IsLoading = true;
        Message = "Saving performance screen settings...";
        try
        {
            var draft = BuildDraft();
            var result = await persistence.SaveAndVerifyAsync(draft);
            if (result.Success)
            {
                // The baseline is stored as a clone of the draft that was sent, so it does not
                // share that object.
                savedConfiguration = PerformanceScreenConfigurationModel.Clone(draft);
                // Rebuilding from the new baseline clears IsDirty.
                ApplyDraft(savedConfiguration);
                Message = "Settings saved. Reopen this farm to apply the new screen composition.";
            }
            else
            {
                Message = result.Message;
            }
        }
        catch (Exception ex)
        {
            Message = $"Could not save performance screen settings: {ex.Message}";
        }
        finally
        {
            IsLoading = false;
        }
    }

    private void ExecuteRevert()
    {
        ApplyDraft(savedConfiguration);
        Message = "Unsaved changes reverted.";
    }

    private void ExecuteRestoreDefaults()
    {
        // Only the draft changes, so IsDirty becomes true unless the saved settings already equal
        // the full profile.
        ApplyDraft(PerformanceScreenConfigurationModel.FullProfile());
        Message = "Product defaults applied to this draft. Select Save to activate them.";
    }

    private void ApplyDraft(PerformanceScreenConfiguration configuration)
    {
        isApplyingDraft = true;
        var normalized = PerformanceScreenConfigurationModel.Normalize(configuration);
        // Remembers the selected section by title so it can be reselected after the rebuild. It
        // defaults to "Base" and falls back to the first section if the title is gone.
        var selectedTitle = selectedSection?.Title ?? "Base";
        Sections.Clear();
        foreach (var section in CreateSections())
            Sections.Add(section);
        foreach (var section in Sections)
            section.Load(normalized);
        SelectedSection = Sections.FirstOrDefault(section => section.Title == selectedTitle) ?? Sections[0];
        UpdateDraftState(normalized);
        isApplyingDraft = false;
    }

    private IEnumerable<IPerformanceScreenSetupSection> CreateSections()
    {
        // Editable sections receive DraftChanged as their change callback; the placeholder
        // sections take only a title and a text.
        yield return new BasePerformanceScreenSetupSection(DraftChanged);
        yield return new PickingPerformanceScreenSetupSection(DraftChanged);
        yield return new FuturePerformanceScreenSetupSection(
            "Punnet Packing",
            "Page-specific Punnet Packing options will appear here.");
        yield return new FuturePerformanceScreenSetupSection(
            "Tray Packing",
            "Page-specific Tray Packing options will appear here.");
        yield return new FuturePerformanceScreenSetupSection(
            "Piece work",
            "Page-specific Piece work options will appear here.");
        yield return new SharedPerformanceComponentsSetupSection(DraftChanged);
    }

    private void DraftChanged()
    {
        // Ignores changes that sections raise while ApplyDraft is loading them.
        if (isApplyingDraft)
            return;
        UpdateDraftState(BuildDraft());
    }

    private void UpdateDraftState(PerformanceScreenConfiguration draft)
    {
        // Match returns null when the draft fits no profile, and the status then reads "Custom".
        var match = PerformanceConfigurationProfiles.Match(draft);
        isApplyingDraft = true;
        SelectedProfile = match;
        isApplyingDraft = false;
        ProfileStatus = match?.Title ?? "Custom";
        IsDirty = !PerformanceScreenConfigurationModel.Equivalent(draft, savedConfiguration);
    }

    private PerformanceScreenConfiguration BuildDraft()
    {
        var draft = PerformanceScreenConfigurationModel.Clone(savedConfiguration);
        // Every draft built here is stamped as version 2.
        draft.Version = 2;
        // Each section writes its own part onto the clone, so settings that no section covers keep
        // their saved values.
        foreach (var section in Sections)
            section.ApplyTo(draft);
        return draft;
    }

    private async Task<ResultMessage<PerformanceScreenConfiguration>> ReadConfigurationAsync(DateTime asOf)
    {
        var result = await settingsQuery.GetFMSSettings(asOf);
        // A failed read passes the server message through; a successful one normalizes only the
        // PerformanceScreens part of the settings.
        if (!result.SuccessWithValue)
            return ResultMessage<PerformanceScreenConfiguration>.Fail(result.Message);
        return ResultMessage<PerformanceScreenConfiguration>.Succeed(
            PerformanceScreenConfigurationModel.Normalize(result.Result.PerformanceScreens),
            "");
    }

    private void RaiseCommandStates()
    {
        SaveCommand.RaiseCanExecuteChanged();
        RevertCommand.RaiseCanExecuteChanged();
        RestoreDefaultsCommand.RaiseCanExecuteChanged();
    }
}
