/*
 * Checks that saved card options decide the names an ID card prints. With every option on, the
 * employer line is the contractor followed by the recruiter in brackets. With the recruiter and
 * the farm hidden, both come back null and the employer line is the contractor alone.
 */
using Xunit;
using Yummy.App;
using Yummy.Employees;

namespace Program.Tests;

public class IdCardPrintOptionsTests
{
    [Fact]
    public void Saved_card_options_decide_the_names_an_ID_card_prints()
    {
        // The in-memory config starts empty, so the keys set below are the only options it holds.
        var config = new MemoryAppConfig(new Dictionary<string, string>(), null!);
        config.Set(EmployeeCardPrintOptionsVM.ShowContractorKey, true);
        config.Set(EmployeeCardPrintOptionsVM.ShowRecruiterKey, true);
        config.Set(EmployeeCardPrintOptionsVM.ShowFarmNameKey, true);

        var shown = EmployeeCardPrintOptionsVM.GetCardPrintOptions(config, "Acme Labour", "Backpacker Jobs", "Home farm");
        Assert.Equal("Acme Labour (Backpacker Jobs)", shown.employerName);
        Assert.Equal("Home farm", shown.farmName);

        // The recruiter and the farm hidden: neither prints, and the employer line is the contractor.
        config.Set(EmployeeCardPrintOptionsVM.ShowRecruiterKey, false);
        config.Set(EmployeeCardPrintOptionsVM.ShowFarmNameKey, false);
        var (contractor, recruiter, farm, employer) = EmployeeCardPrintOptionsVM.GetCardPrintOptions(config, "Acme Labour", "Backpacker Jobs", "Home farm");
        Assert.Equal((null, null, "Acme Labour"), (recruiter, farm, employer));
        var card = new EmployeeCardVM(7, null, "Ann", "Lee", "Annie", contractor, recruiter, farm, employerName: employer);
        // Employee id 7 is shown padded to four digits.
        Assert.Equal("0007", card.IdDisplay);
    }
}
