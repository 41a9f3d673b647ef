/*
 * Carries an employee's full record: personal, contact, emergency, pay, tax, bank, superannuation
 * and audit fields. The constructor sets them, and after that only HideEverythingSensitive changes
 * them, blanking private fields in place. ToEmployee and ToSummary turn the record into an
 * Employee and an EmployeeSummary. ValidateATOInfo runs a fixed list of Employee validators plus a
 * tax-type check and returns every failure message. CreateEmpty builds a filled instance from
 * literals. RentAuditReport and RentInfoRecord are separate constructor-filled holders for
 * per-employee rent figures.
 */
using Talredex;
using Yummy.Types;
using System.Linq;

namespace Yummy.Employees;


public class OrgEmployeeDto
{

    public long? WorkerId { get; private set; }
    public int? EmployeeId { get; private set; }
    public string? Title { get; private set; }
    public string? FirstName { get; private set; }
    public string? LastName { get; private set; }
    public string? KnownAs { get; private set; }
    public string? Nationality { get; private set; }
    public DateTime? DateOfBirth { get; private set; }
    public string? Gender { get; private set; }

    public int? ContractorId { get; private set; }
    public string? ContractorName { get; private set; }
    public int? RecruiterId { get; private set; }
    public string? RecruiterName { get; private set; }
    public bool IsActive { get; private set; }
    public string? AccessCard { get; private set; }

    // contact
    public string? PhoneMobile { get; private set; }
    public string? Email { get; private set; }
    // home address
    public string? AddrHomeStreet { get; private set; }
    public string? AddrHomeSuburb { get; private set; }
    public string? AddrHomeState { get; private set; }
    public string? AddrHomePostcode { get; private set; }
    public string? AddrHomeCountry { get; private set; }
    // emergency contact
    public string? EmergencyContactName { get; private set; }
    public string? EmergencyContactPhone { get; private set; }
    public string? EmergencyContactRelationship { get; private set; }
    public string? EmergencyContactNotes { get; private set; }

    public int? EmploymentBasis { get; private set; }
    public int? ClassificationLevel { get; private set; }
    public decimal? PayRateHourly { get; private set; }
    public decimal? HoursPerWeek { get; private set; }
    public bool Overtime { get; private set; }
    public bool PieceRateEnabled { get; private set; }
    public bool ToilEnabled { get; private set; }
    public bool FlexEnabled { get; private set; }
    public int? MainJob { get; private set; }
    public string? Activities { get; private set; }
    public bool ActivityLock { get; private set; }
    public string? PayrollId { get; private set; }

    // ato info
    public decimal? TaxFileNumber { get; private set; }
    public string? TaxType { get; private set; }
    public string? PassportNumber { get; private set; }
    public string? DriversLicense { get; private set; }
    public DateTime? VisaExpiry { get; private set; }
    /// <summary>
    /// True only for the exact, case-sensitive text "whm". A null or differently cased TaxType
    /// gives false.
    /// </summary>
    public bool IsWorkingHolidayVisa() => TaxType == "whm";

    // bank details
    public string? BankName { get; private set; }
    public string? BankAccountName { get; private set; }
    public string? BankBSB { get; private set; }
    public string? BankAccountNumber { get; private set; }

    // super fund
    public string? SuperFundName { get; private set; }
    public string? SuperFundUSI { get; private set; }
    public string? SuperFundMemberNumber { get; private set; }

    /// <summary>
    /// Never null after construction, because the constructor stores "" when notes is null.
    /// </summary>
    public string Notes { get; private set; }

    public DateTimeOffset? Created { get; private set; }
    public string? Creator { get; private set; }
    public DateTimeOffset? Modified { get; private set; }
    public string? Modifier { get; private set; }
    public DateTime? EmploymentStartDate { get; private set; }
    public DateTime? DateFirstWorked { get; private set; }
    public DateTime? FirstPayslipStartDate { get; private set; }
    public DateTime? EmployeeCreatedDate { get; private set; }
    public DateTime? DateFirstSeen { get; private set; }

    public DateTime? StartDate { get; private set; }
    public DateTime? LastWorked { get; private set; }
    public DateTime? CessationDate { get; private set; }

    /// <summary>
    /// Arguments bind by position in parameter order, which differs from the property order. For
    /// example, classificationLevel and hoursPerWeek come after payrollId. The five trailing dates
    /// are optional and default to null.
    /// </summary>
    public OrgEmployeeDto(
        long? workerId,
        int? employeeId,
        string? title,
        string? firstName,
        string? lastName,
        string? knownAs,
        string? nationality,
        DateTime? dateOfBirth,
        string? gender,
        int? contractorId,
        string? contractorName,
        int? recruiterId,
        string? recruiterName,
        bool isActive,
        string? accessCard,
        string? phoneMobile,
        string? email,
        string? addrHomeStreet,
        string? addrHomeSuburb,
        string? addrHomeState,
        string? addrHomePostcode,
        string? addrHomeCountry,
        string? emergencyContactName,
        string? emergencyContactPhone,
        string? emergencyContactRelationship,
        string? emergencyContactNotes,
        int? employmentBasis,
        decimal? payRateHourly,
        int? mainJob,
        string? activities,
        bool activityLock,
        bool overtime,
        decimal? taxFileNumber,
        string? taxType,
        string? passportNumber,
        string? driversLicense,
        DateTime? visaExpiry,
        string? bankName,
        string? bankAccountName,
        string? bankBSB,
        string? bankAccountNumber,
        string? superFundName,
        string? superFundUSI,
        string? superFundMemberNumber,

        string? notes,
        DateTimeOffset? created,
        string? creator,
        DateTimeOffset? modified,
        string? modifier,

        DateTime? startDate,
        DateTime? lastWorked,

        string? payrollId,
        int? classificationLevel,
        DateTime? cessationDate,
        decimal? hoursPerWeek,
        bool pieceRateEnabled,
        bool toilEnabled,
        bool flexEnabled,
        DateTime? employmentStartDate = null,
        DateTime? dateFirstWorked = null,
        DateTime? firstPayslipStartDate = null,
        DateTime? employeeCreatedDate = null,
        DateTime? dateFirstSeen = null)
        : base()
    {
        WorkerId = workerId;
        EmployeeId = employeeId;
        Title = title;
        FirstName = firstName;
        LastName = lastName;
        KnownAs = knownAs;
        Nationality = nationality;
        DateOfBirth = dateOfBirth;
        Gender = gender;
        ContractorId = contractorId;
        ContractorName = contractorName;
        RecruiterId = recruiterId;
        RecruiterName = recruiterName;
        IsActive = isActive;
        AccessCard = accessCard;
        PhoneMobile = phoneMobile;
        Email = email;
        AddrHomeStreet = addrHomeStreet;
        AddrHomeSuburb = addrHomeSuburb;
        AddrHomeState = addrHomeState;
        AddrHomePostcode = addrHomePostcode;
        AddrHomeCountry = addrHomeCountry;
        EmergencyContactName = emergencyContactName;
        EmergencyContactPhone = emergencyContactPhone;
        EmergencyContactRelationship = emergencyContactRelationship;
        EmergencyContactNotes = emergencyContactNotes;
        EmploymentBasis = employmentBasis;
        ClassificationLevel = classificationLevel;
        PayRateHourly = payRateHourly;
        HoursPerWeek = hoursPerWeek;
        PieceRateEnabled = pieceRateEnabled;
        ToilEnabled = toilEnabled;
        FlexEnabled = flexEnabled;
        MainJob = mainJob;
        Activities = activities;
        ActivityLock = activityLock;
        Overtime = overtime;
        PayrollId = payrollId;
        TaxFileNumber = taxFileNumber;
        TaxType = taxType;
        PassportNumber = passportNumber;
        DriversLicense = driversLicense;
        VisaExpiry = visaExpiry;
        BankName = bankName;
        BankAccountName = bankAccountName;
        // A BSB of exactly five characters gets one leading zero, so "12345" becomes "012345".
        // Null and every other length are stored as given.
        BankBSB = (bankBSB?.Length == 5) ? bankBSB.PadLeft(6, '0') : bankBSB;
        BankAccountNumber = bankAccountNumber;
        SuperFundName = superFundName;
        SuperFundUSI = superFundUSI;
        SuperFundMemberNumber = superFundMemberNumber;
        Notes = notes ?? "";
        Created = created;
        Creator = creator;
        Modified = modified;
        Modifier = modifier;

        StartDate = startDate;
        LastWorked = lastWorked;
        CessationDate = cessationDate;

        EmploymentStartDate = employmentStartDate;
        DateFirstWorked = dateFirstWorked;
        FirstPayslipStartDate = firstPayslipStartDate;
        EmployeeCreatedDate = employeeCreatedDate;
        DateFirstSeen = dateFirstSeen;
    }

    /// <summary>
    /// Clears Title, mobile, email, home address, tax file number, bank and super details on this
    /// same instance. Names, date of birth, passport, licence, visa and emergency contact stay.
    /// Once it runs, ValidateATOInfo fails its address, email and TFN checks, and ToEmployee passes
    /// the cleared values on.
    /// </summary>
    public void HideEverythingSensitive()
    {
        Title = null;
        PhoneMobile = null;
        Email = null;
        AddrHomeStreet = null;
        AddrHomeSuburb = null;
        AddrHomeState = null;
        AddrHomePostcode = null;
        AddrHomeCountry = null;
        TaxFileNumber = null;
        BankName = null;
        BankAccountName = null;
        BankBSB = null;
        BankAccountNumber = null;
        SuperFundName = null;
        SuperFundUSI = null;
        SuperFundMemberNumber = null;
    }

    /// <summary>
    /// Both name helpers hand FirstName, LastName and KnownAs to EmployeeSummary, so the DTO and
    /// the summary compose names the same way.
    /// </summary>
    public string GetDisplayName() => EmployeeSummary.GetDisplayName(FirstName, LastName, KnownAs);
    public string GetShortName() => EmployeeSummary.GetShortName(FirstName, LastName, KnownAs);

    /// <summary>
    /// Returns null when WorkerId or EmployeeId is missing. Otherwise it needs ContractorId,
    /// because ContractorId.Value throws InvalidOperationException when it is null.
    /// </summary>
    public Employee? ToEmployee()
    {
        if ((WorkerId==null) || (EmployeeId==null)) return null;

        // EmploymentBasis 1, 2 and 3 map to "C", "P" and "F". Any other value, null included,
        // gives a null code.
        string? etCode = this.EmploymentBasis switch { 1 => "C", 2 => "P", 3 => "F", _ => null };
        // The unnamed arguments are positional, including etCode and the classification text. The
        // text is "Level 2" for ClassificationLevel 2 and "Level " when it is null. The TFN goes
        // through the "#" format with no decimals. For the CreateEmpty record, EmploymentBasis 1
        // becomes code "C".
        return new Employee(
            workerId: WorkerId.Value, 
            employeeId: EmployeeId.Value,
            firstName: this.FirstName, //string? FirstName,
            lastName: this.LastName, //string? LastName,
            knownAs: this.KnownAs, //string? KnownAs,
            gender: this.Gender, //string? Gender,
            dob: this.DateOfBirth, //DateTime? Dob,
            nat: this.Nationality, //string? Nat,
            passport: this.PassportNumber, //string? Passport,
            specialVisaExpiry: null, //DateTime? SpecialVisaExpiry,
            visaExpiry: this.VisaExpiry, //DateTime? VisaExpiry,
            mainContractor: this.ContractorId.Value, //int MainContractor,
            mainContractorName: this.ContractorName, //string? MainContractorName,
            null,
            phoneMob: this.PhoneMobile, //string? PhoneMob,
            email: this.Email, //string? Email,
            addressLine1: this.AddrHomeStreet, //string? AddressLine1,
            addressLine2: this.AddrHomeSuburb, //string? AddressLine2,
            state: this.AddrHomeState, //string? State,
            pcode: this.AddrHomePostcode, //string? Pcode,
            countryCode: this.AddrHomeCountry, //string? CountryCode,
            emergencyContactName: this.EmergencyContactName, //string? EmergencyContactName,
            emergencyContactPhone: this.EmergencyContactPhone, //string? EmergencyContactPhone,
            emergencyContactRelationship: this.EmergencyContactRelationship, //string? EmergencyContactRelationship,
            emergencyContactNotes: this.EmergencyContactNotes, //string? EmergencyContactNotes,

            null,
            null,
            etCode,
            $"Level {this.ClassificationLevel}",
            null,

            Overtime,
            PieceRateEnabled,
            ToilEnabled,
            FlexEnabled,
            payrollID: this.PayrollId, //string? PayrollID,
            hoursPerWeek: this.HoursPerWeek, //decimal? HoursPerWeek,
            taxFileNumber: $"{this.TaxFileNumber:#}", //string? TaxFileNumber,
            taxResidence: this.TaxType, //string? TaxResidence,
            driversLicense: this.DriversLicense, //string? DriversLicense,
            bankName: this.BankName, //string? BankName,
            bankAccName: this.BankAccountName, //string? BankAccName,
            bankBsb: this.BankBSB, //string? BankBsb,
            bankAccNum: this.BankAccountNumber, //string? BankAccNum,
            superName: this.SuperFundName, //string? SuperName,
            superUSI: this.SuperFundUSI, //string? SuperUSI,
            superMemberNumber: this.SuperFundMemberNumber, //string? SuperMemberNumber,
            notes: this.Notes, //string? Notes,
            created: this.Created, //DateTimeOffset? Created = null,
            creator: this.Creator, //string? Creator = null,
            modified: this.Modified, //DateTimeOffset? Modified = null,
            modifier: this.Modifier, //string? Modifier = null,
            startDate: this.StartDate,//DateTime? StartDate
            lastWorked: this.LastWorked//DateTime? LastWorked
        );

    }


    /// <summary>
    /// Every check runs even after one fails, so the caller gets all messages at once. Messages
    /// come out in the list's order. For a record with a bad email and no tax type, the email
    /// message comes first, then "tax type must be set". When nothing fails, the result is true
    /// with an empty array.
    /// </summary>
    public static (bool isValid, string[] errors) ValidateATOInfo(OrgEmployeeDto employee)
    {
        // Each entry maps the record to a pass flag and a message. Adding or reordering entries
        // changes which errors are reported and in what order.
        var checks = new List<Func<OrgEmployeeDto, (bool, string)>>()
        {
            //tfn
            (OrgEmployeeDto e) => Employee.ValidateTFN(e.TaxFileNumber != null ? (long)e.TaxFileNumber : null),
            (OrgEmployeeDto e) => Employee.ValidatePostcode(e.AddrHomePostcode, e.AddrHomeCountry),
            (OrgEmployeeDto e) => Employee.ValidateDoB(e.DateOfBirth), 
            (OrgEmployeeDto e) => Employee.ValidateAddress(e.AddrHomeStreet),
            (OrgEmployeeDto e) => Employee.ValidateState(e.AddrHomeState),
            (OrgEmployeeDto e) => Employee.ValidateSuburb(e.AddrHomeSuburb),    
            (OrgEmployeeDto e) => Employee.ValidateEmail(e.Email),
            (OrgEmployeeDto e) => Employee.ValidateName(e.FirstName, true),
            (OrgEmployeeDto e) => Employee.ValidateName(e.LastName, true),
            // tax type exists
            (OrgEmployeeDto e) => ValidateTaxType(e.TaxType),

        };

        // Select runs every check before the failures are filtered, so no check is skipped after
        // an earlier failure.
        var failures = checks.Select(a => a.Invoke(employee)).ToList().Where(a => a.Item1 == false).ToList();


        if (failures.Count > 0)
        {
            var strings = failures.Select(a => a.Item2).ToArray();
            return (false, strings);
        }
        return (true, []);

    }

    /// <summary>
    /// Only null and "" fail, so whitespace-only text passes. On success the message is null, and
    /// ValidateATOInfo ignores it because it keeps messages only from failures.
    /// </summary>
    public static (bool, string) ValidateTaxType(string taxType)
    {
        if (string.IsNullOrEmpty(taxType))
        {
            return (false, "tax type must be set");
        }
        return (true, null);
    }


    /// <summary>
    /// The null-forgiving operator only silences the compiler. EmployeeId.Value or
    /// ContractorId.Value throws InvalidOperationException when either is null. RecruiterId and
    /// WorkerId pass through as nullable.
    /// </summary>
    public EmployeeSummary ToSummary()
        => new EmployeeSummary(
            EmployeeId!.Value,
            FirstName,
            LastName,
            KnownAs,
            IsActive,
            ContractorId!.Value,
            RecruiterId,
            WorkerId);



    /// <summary>
    /// Builds a filled record from literals, not an empty one. The values map by constructor
    /// position: 3 is mainJob, "res" taxType, 2 classificationLevel, 38 hoursPerWeek. The int
    /// locals widen to decimal implicitly. Created, Modified, StartDate and LastWorked use the
    /// clock, so two calls differ. Notes is passed null and is stored as "".
    /// </summary>
    public static OrgEmployeeDto CreateEmpty()
    {
        int payRate = 25;
        int taxFileNumber = 253333;
        int hoursPerWeek = 38;
        return new OrgEmployeeDto(   //just for quick testing of details flow
               32939293,
               9999,
               "Mr",
               "FirstName",
               "lastName",
               "knownAs",
               "nationality",
               new DateTime(2000, 1, 1),
               "M",
               1,
               "contractorName",
               8,
               "recruiterName",
               true,
               "",

               "",
               "",
               "",
               "",
               "",
               "",
               "",
               "",
               "",
               "",
               "",
               1,
               (decimal)payRate,
               3,
               "",
               false,
               false,
               taxFileNumber,
               "res",
              "passportNumber",
              "driversLicense",
              DateTime.Today,
               "bankName",
               null,
               null,
               null,
               null,
               null,
               null,
               null,
               DateTimeOffset.Now,
               "creator",
               DateTimeOffset.Now,
               "modifier",
               DateTime.Now,
               DateTime.Now,
               "4321ABC",
               2,
               null,
               hoursPerWeek,
               true,
               false,
               false);




    }



}




/// <summary>
/// Holds one employee's rent audit, all set by the constructor. WeeklyReports keeps the caller's
/// list reference, so later changes to that list show here.
/// </summary>
public class RentAuditReport : BindableBase
{
    public int EmployeeId { get; private set; }
    public string DisplayName { get; private set; }

    public DateTime? LatestKeyIssuedOn { get; private set; }
    public DateTime? LatestKeyReturnedOn { get; private set; }

    public List<WeeklyRentReport> WeeklyReports { get; private set; }

    public decimal CurrentWeeklyRent { get; private set; }

    public RentAuditReport(int employeeId, string displayName,
        DateTime? latestKeyIssuedOn, DateTime? latestKeyReturnedOn, decimal weeklyRent, List<WeeklyRentReport> weeklyReports)
    {
        this.EmployeeId = employeeId;
        this.DisplayName = displayName;
        LatestKeyIssuedOn = latestKeyIssuedOn;
        LatestKeyReturnedOn = latestKeyReturnedOn;
        CurrentWeeklyRent = weeklyRent;
        WeeklyReports = weeklyReports;

    }
}


/// <summary>
/// Unlike the audit report, both members have public setters. AmountOwing may be null.
/// </summary>
public class RentInfoRecord : BindableBase
{
    public decimal? AmountOwing { get; set; }
    public int EmployeeId { get; set; }

    public RentInfoRecord(int employeeId, decimal? amountOwing)
    {
        AmountOwing = amountOwing;
        EmployeeId = employeeId;
    }
}
