/*
 * Xunit tests for SeasonNavigatorViewModel's season stepping and when its Previous and Next
 * commands can run, driven only through the commands, IsWorking and the CanExecuteChanged event.
 */
using Xunit;
using Yummy.Types;
using ZensaRix.CommonViews;

namespace Program.Tests;

/// <summary>
/// 004's season navigator, which the season screens show above their lists.
/// </summary>
public class SeasonNavigatorViewModelTests
{
    [Fact]
    public void The_navigator_built_without_a_start_month_steps_back_a_season_and_is_disabled_while_working()
    {
        var navigator = new SeasonNavigatorViewModel();
        // The expected season assumes the parameterless navigator starts from the same season that
        // FromDate gives for today with 1.
        var thisSeason = YummySeason.FromDate(DateTime.Today, 1);

        navigator.IsWorking = true;
        // The OR makes the assertion fail if either command can run while IsWorking is true.
        Assert.False(navigator.PreviousSeasonCommand.CanExecute() || navigator.NextSeasonCommand.CanExecute());

        navigator.IsWorking = false;
        navigator.PreviousSeasonCommand.Execute();

        Assert.Equal(thisSeason.GetLastSeason().SeasonStartDate, navigator.SelectedSeason.SeasonStartDate);
    }

    [Fact]
    public void Stepping_back_enables_Next_and_stepping_forward_to_this_season_disables_it_again()
    {
        var navigator = new SeasonNavigatorViewModel(1);
        var nextStates = new List<bool>();
        navigator.NextSeasonCommand.CanExecuteChanged += (_, _) => nextStates.Add(navigator.NextSeasonCommand.CanExecute());

        navigator.PreviousSeasonCommand.Execute();
        navigator.NextSeasonCommand.Execute();

        // Next must change state exactly twice: enabled after stepping back, then disabled on
        // returning. Any extra CanExecuteChanged raise fails this.
        Assert.Equal([true, false], nextStates);
    }
}
