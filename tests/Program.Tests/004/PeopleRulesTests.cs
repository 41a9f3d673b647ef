using Xunit;
using Yummy.Employees;

namespace Program.Tests;

/// <summary>
/// The rules under 004's People screens that run without WPF.
/// </summary>
public class PeopleRulesTests
{
    [Fact]
    public void Saving_an_employee_brings_its_row_in_the_employees_list_up_to_date()
    {
        var saved = OrgEmployeeDto.CreateEmpty();
        var row = new EmployeeSummary(saved.EmployeeId!.Value, "Old", "Name", "", false, 2, null, null);

        row.Apply(new UpdateEmployeeDtoCommand(Guid.NewGuid(), saved));

        Assert.Equal(saved.ToSummary(), row);
        Assert.Equal(EmployeeSummary.GetDisplayName(saved.FirstName, saved.LastName, saved.KnownAs), row.DisplayName);
    }
}
