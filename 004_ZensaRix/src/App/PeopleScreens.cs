using System.Collections.ObjectModel;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Client.Work;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.People;

namespace ZensaRix.App;

/// <summary>
/// The people screen's express page, as the farm composes it; it has no view yet.
/// </summary>
public class ExpressViewModel(FarmAppSettings farmApp, IMessageStream messageStream, IEmployeeClient employeeQuery, IContractorQuery contractorQuery)
    : NavigationViewModelBase, IPeoplePage
{
    public override string Title { get; protected set; } = "Express";

    public Task LoadAsync() => Task.CompletedTask;
}

/// <summary>
/// The people screen's tag number page: loading it pulls the workers' tag numbers.
/// </summary>
public class TagNumberSetupVM(FarmAppSettings farmApp, IMessageStream messageStream, TagNumberWebQuery tagNumberQuery,
    ILocationQuery locationQuery, IEmployeeClient employeeQuery) : NavigationViewModelBase, IPeoplePage
{
    public override string Title { get; protected set; } = "Tag numbers";

    public ObservableCollection<TagNumber> TagNumbers { get; } = new();

    public string? Message { get; private set; }

    /// <summary>
    /// A failed pull keeps the tag numbers already shown and says why.
    /// </summary>
    public async Task LoadAsync()
    {
        var result = await tagNumberQuery.PullAllAsync();
        if (!result.Success)
        {
            Message = result.Message;
            RaisePropertyChanged(nameof(Message));
            return;
        }
        TagNumbers.Clear();
        foreach (var tag in result.Result.OrderBy(a => a.Region).ThenBy(a => a.Number))
        {
            TagNumbers.Add(tag);
        }
        Message = null;
        RaisePropertyChanged(nameof(Message));
    }
}
