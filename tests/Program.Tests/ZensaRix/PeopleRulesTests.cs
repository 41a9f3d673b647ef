/*
 * Tests, without WPF, the People rules: how an employees-list row takes a saved employee, and when
 * the tag editor's Edit and Remove commands are enabled. Each test builds its view models
 * directly. Services the tested path does not reach are passed as null, so these tests would fail
 * if that path began to use them.
 */
using Xunit;
using Yummy.Client.DataStore;
using Yummy.Client.Employees;
using Yummy.Employees;
using ZensaRix.App;
using ZensaRix.People;

namespace Program.Tests;

/// <summary>
/// The rules under 004's People screens that run without WPF.
/// </summary>
public class PeopleRulesTests
{
    [Fact]
    public void Saving_an_employee_brings_its_row_in_the_employees_list_up_to_date()
    {
        // The row starts with other names on purpose, so the assertions can only pass if Apply
        // overwrites it from the saved employee.
        var saved = OrgEmployeeDto.CreateEmpty();
        var row = new EmployeeSummary(saved.EmployeeId!.Value, "Old", "Name", "", false, 2, null, null);

        // Apply is expected to make the row equal to the saved employee's summary, display name
        // included.
        row.Apply(new UpdateEmployeeDtoCommand(Guid.NewGuid(), saved));

        Assert.Equal(saved.ToSummary(), row);
        Assert.Equal(EmployeeSummary.GetDisplayName(saved.FirstName, saved.LastName, saved.KnownAs), row.DisplayName);
    }

    [Fact]
    public void The_tag_editor_saves_and_removes_only_a_tag_it_edits()
    {
        // All five services are null, since selecting and adding tags does not reach them.
        var page = new TagNumberSetupVM(null!, null!, null!, null!, null!);
        var edit = page.EditVM;
        Assert.False(edit.EditCommand.CanExecute() || edit.RemoveCommand.CanExecute());

        page.SelectedTag = new TagNumberDisplayVM(12, 105, 31, "Ana Lopez", "North block");
        Assert.True(edit.EditCommand.CanExecute() && edit.RemoveCommand.CanExecute());

        // Adding a tag should leave nothing selected for editing, so both Edit and Remove turn off
        // again.
        edit.Add(106, "North block");
        Assert.False(edit.EditCommand.CanExecute() || edit.RemoveCommand.CanExecute());
    }

    [Fact]
    public void The_tag_editor_removes_a_tag_whose_employee_is_no_longer_stored()
    {
        var employees = new EmployeeMemoryStore();
        employees.LoadAll([]);
        // The employee store is loaded empty, so the tag's employee cannot be found, yet Remove
        // should still drop the tag from the list.
        var page = new TagNumberSetupVM(null!, null!, null!, null!, new EmployeeLocalQuery(null!, employees, null!, null));
        var tag = new TagNumberDisplayVM(12, 105, 31, "Ana Lopez", "North block");
        page.TagNumbers.Add(tag);
        page.SelectedTag = tag;

        page.EditVM.RemoveCommand.Execute();

        Assert.Empty(page.TagNumbers);
    }
}
