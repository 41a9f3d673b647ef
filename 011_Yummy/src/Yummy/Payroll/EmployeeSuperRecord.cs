using Yummy.Contractors;

namespace Yummy.Payroll;

/// <summary>
/// The super owed to one employee of a contractor for a period, with the personal and fund
/// details a super contribution is lodged under.
/// </summary>
public class EmployeeSuperRecord(int employeeId, DateTime periodStartDate, DateTime periodEndDate, DateTime startDate,
    DateTime lastActive, decimal superAmount, string title, string firstName, string lastName, string otherNames,
    string gender, DateTime dateOfBirth, string taxFileNumber, string addrHomeStreet, string addrHomeSuburb,
    string addrHomeState, string addrHomePostcode, string addrHomeCountry, string superFundName, string fundIdentifier,
    string superFundMemberNumber, string classificationLevel, int contractorId, string contractorName, string email,
    string phone)
{
    public int EmployeeId { get; private set; } = employeeId;
    public DateTime PeriodStartDate { get; private set; } = periodStartDate;
    public DateTime PeriodEndDate { get; private set; } = periodEndDate;
    public DateTime StartDate { get; private set; } = startDate;
    public DateTime LastActive { get; private set; } = lastActive;
    public decimal SuperAmount { get; private set; } = superAmount;
    public string Title { get; private set; } = title;
    public string FirstName { get; private set; } = firstName;
    public string LastName { get; private set; } = lastName;
    public string OtherNames { get; private set; } = otherNames;
    public string Gender { get; private set; } = gender;
    public DateTime DateOfBirth { get; private set; } = dateOfBirth;
    public string TaxFileNumber { get; private set; } = taxFileNumber;
    public string AddrHomeStreet { get; private set; } = addrHomeStreet;
    public string AddrHomeSuburb { get; private set; } = addrHomeSuburb;
    public string AddrHomeState { get; private set; } = addrHomeState;
    public string AddrHomePostcode { get; private set; } = addrHomePostcode;
    public string AddrHomeCountry { get; private set; } = addrHomeCountry;
    public string SuperFundName { get; private set; } = superFundName;
    /// <summary>
    /// The fund's unique superannuation identifier (USI).
    /// </summary>
    public string FundIdentifier { get; private set; } = fundIdentifier;
    public string SuperFundMemberNumber { get; private set; } = superFundMemberNumber;
    public string ClassificationLevel { get; private set; } = classificationLevel;
    public int ContractorId { get; private set; } = contractorId;
    public string ContractorName { get; private set; } = contractorName;
    public string Email { get; private set; } = email;
    public string Phone { get; private set; } = phone;

    /// <summary>
    /// Lists what stops the contribution being lodged: a missing fund, or a missing address part.
    /// A record with no fund of its own is reported as going to the default fund named.
    /// </summary>
    public (bool, IEnumerable<string>) Validate(string defaultFundName, string defaultFundUsi)
    {
        var problems = new List<string>();
        if (string.IsNullOrWhiteSpace(SuperFundName) || string.IsNullOrWhiteSpace(FundIdentifier))
            problems.Add($"no super fund; the default fund is {defaultFundName} ({defaultFundUsi})");
        if (string.IsNullOrWhiteSpace(AddrHomeStreet)) problems.Add("no home street");
        if (string.IsNullOrWhiteSpace(AddrHomeSuburb)) problems.Add("no home suburb");
        if (string.IsNullOrWhiteSpace(AddrHomeState)) problems.Add("no home state");
        if (string.IsNullOrWhiteSpace(AddrHomePostcode)) problems.Add("no home postcode");
        return (problems.Count == 0, problems);
    }

    /// <summary>
    /// Fills what Validate finds missing: the default fund, and the employer's business address.
    /// Values that are there are kept.
    /// </summary>
    public void FixMe(Contractor employer, string defaultFundName, string defaultFundUsi)
    {
        if (string.IsNullOrWhiteSpace(SuperFundName) || string.IsNullOrWhiteSpace(FundIdentifier))
        {
            SuperFundName = defaultFundName;
            FundIdentifier = defaultFundUsi;
        }
        if (string.IsNullOrWhiteSpace(AddrHomeStreet)) AddrHomeStreet = employer.BusinessStreet;
        if (string.IsNullOrWhiteSpace(AddrHomeSuburb)) AddrHomeSuburb = employer.BusinessCity;
        if (string.IsNullOrWhiteSpace(AddrHomeState)) AddrHomeState = employer.BusinessState;
        if (string.IsNullOrWhiteSpace(AddrHomePostcode)) AddrHomePostcode = employer.BusinessPostcode?.ToString();
    }
}
