/*
 * Checks Employee's field validators and its state parser, each returning a success flag with a
 * message or a value. The checks include the values the payroll fixes write in place of failing
 * fields.
 */
using Xunit;
using Employee = Talredex.Employee;

namespace Program.Tests;

public class EmployeeChecksTests
{
    [Fact]
    public void PayeeChecks_AcceptWhatThePayrollFixesWriteAndRejectBadValues()
    {
        // The values the payroll report writes in place of failing fields must pass.
        Assert.True(Employee.ValidateTFN("111111111").success);
        Assert.True(Employee.ValidateDoB(new DateTime(2000, 1, 1)).success);
        Assert.True(Employee.ValidateEmail("").success);

        // TFN: 8 or 9 digits whose weighted sum is a multiple of 11; zero held as a number is "not quoted".
        Assert.True(Employee.ValidateTFN("123 456 782").success);
        Assert.False(Employee.ValidateTFN("123456789").success);
        Assert.False(Employee.ValidateTFN("12345").success);
        Assert.True(Employee.ValidateTFN(0L).success);

        // Names and codes are matched after trimming and ignoring case, and both return the code.
        Assert.Equal((true, "QLD"), Employee.ParseState(" Queensland "));
        Assert.Equal((true, "VIC"), Employee.ParseState("vic"));
        Assert.Equal((false, ""), Employee.ParseState("Nowhere"));
        // ValidateState rejects the full name even though ParseState maps it.
        Assert.False(Employee.ValidateState("Queensland").success);

        Assert.True(Employee.ValidatePostcode("4000", "au").success);
        // With no country given, a three-digit postcode fails.
        Assert.False(Employee.ValidatePostcode("400", null).success);
        Assert.True(Employee.ValidatePostcode("SW1A 1AA", "gb").success);
        // Foreign postcodes with letters, spaces or hyphens pass, whether the country is given as
        // a code or a name.
        Assert.True(Employee.ValidatePostcode("A-1010", "Austria").success);

        Assert.False(Employee.ValidateEmail("picker@farm").success);
        Assert.False(Employee.ValidateEmail("Picker <picker@farm.example>").success);
        Assert.False(Employee.ValidateDoB(DateTime.Today.AddDays(1)).success);
        Assert.False(Employee.ValidateName("  ", true).success);
        // The given prefix is placed before the message.
        Assert.Equal((false, "WHM visa: home country 'Atlantis' is not recognised"), Employee.ValidateHomeCountry("Atlantis", "WHM visa: "));
        Assert.True(Employee.ValidateBankAccount("484-799", "123456789").success);
        // A six-digit BSB with a hyphen passes; five digits fail.
        Assert.False(Employee.ValidateBankAccount("48479", "123456789").success);
    }
}
