/*
 * Holds a contractor's business, contact, banking and payroll settings as a protobuf-net contract,
 * whose numbered properties are the serialized state. Of those properties, only IsLicensed can
 * change after construction, through MakeIntoRecruiter and MakeIntoEmployer. Two gross-only option
 * flags live outside the contract, and the static SetOptions fills them per contractor from app
 * settings. STP identifiers are derived from BmsIdMask, either in an org-prefixed form or as the
 * plain GUID depending on pay date. ToTalredexContractor maps the record onto that library's
 * contractor type.
 */
using ProtoBuf;
using Yummy.App;

namespace Yummy.Contractors;

/// <summary>
/// SkipConstructor makes protobuf-net create instances without running any constructor and then
/// fill the tagged properties through their private setters. The tag numbers must stay fixed for
/// stored data to read back.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public class Contractor
{
    private Contractor()
    {
    }

    public Contractor(int id, string contractorName, int? ownerId, decimal commission, decimal workCover, bool isInternal, decimal? grossWageTrigger, string? contactName, 
        string? contactPhone, long? abn, string? businessName, string? businessStreet, string? businessCity, string? businessState, int? businessPostcode,
        string? businessPhone, string? businessEmail, string? bankLetterCode, decimal? bankApcaNumber, decimal? bankBSB, string? bankAccountNumber, string? authPerson, string? clearingHouseId,
        bool ignoreSuperThreshold, bool delaySuper, bool isLicensed, DateTimeOffset? createdAt, string? creator, bool stpEnabled, Guid? bmsIdMask, string? bankAccountName,
        bool archived, DateTime? lastActive, int? employerId = null, decimal payrollTax = 0)

    {
        Id = id;
        // A null name throws at once. Every other argument is stored without checks.
        ContractorName = contractorName ?? throw new ArgumentNullException();
        OwnerId = ownerId;
        Commission = commission;
        WorkCover = workCover;
        IsInternal = isInternal;
        GrossWageTrigger = grossWageTrigger;
        ContactName = contactName;
        ContactPhone = contactPhone;
        ABN = abn;
        BusinessName = businessName;
        BusinessStreet = businessStreet;
        BusinessCity = businessCity;
        BusinessState = businessState;
        BusinessPostcode = businessPostcode;
        BusinessPhone = businessPhone;
        BusinessEmail = businessEmail;
        BankLetterCode = bankLetterCode;
        BankApcaNumber = bankApcaNumber;
        BankBSB = bankBSB;
        BankAccountNumber = bankAccountNumber;
        AuthPerson = authPerson;
        ClearingHouseId = clearingHouseId;
        IgnoreSuperThreshold = ignoreSuperThreshold;
        DelaySuper = delaySuper;
        IsLicensed = isLicensed;
        CreatedAt = createdAt;
        Creator = creator;
        StpEnabled = stpEnabled;
        BmsIdMask = bmsIdMask;
        BankAccountName = bankAccountName;
        Archived = archived;
        LastActive = lastActive;
        EmployerId = employerId;
        PayrollTax = payrollTax;
    }


    [ProtoMember(1)]
    public int Id { get; private set; }

    [ProtoMember(2)]
    public string ContractorName { get; private set; }

    [ProtoMember(3)]
    public int? OwnerId { get; private set; }

    [ProtoMember(4)]
    public decimal Commission { get; private set; }

    [ProtoMember(5)]
    public decimal WorkCover { get; private set; }

    [ProtoMember(6)]
    public bool IsInternal { get; private set; }

    [ProtoMember(7)]
    public decimal? GrossWageTrigger { get; private set; }
    
    [ProtoMember(8)]
    public string? ContactName { get; private set; }

    [ProtoMember(9)]
     public string? ContactPhone { get; private set; } 

    [ProtoMember(10)]
    public long? ABN { get; private set; }

    [ProtoMember(11)]
    public string? BusinessName { get; private set; } 

    [ProtoMember(12)]
    public string? BusinessStreet { get; private set; }

    [ProtoMember(13)]
    public string? BusinessCity { get; private set; } 

    [ProtoMember(14)]
    public string? BusinessState { get; private set; }

    [ProtoMember(15)]
    public int? BusinessPostcode { get; private set; }

    [ProtoMember(16)]
    public string? BusinessPhone { get; private set; }

    [ProtoMember(17)]
    public string? BusinessEmail { get; private set; }

    [ProtoMember(18)]
    public string? BankLetterCode { get; private set; }

    [ProtoMember(19)]
    public decimal? BankApcaNumber { get; private set; }

    [ProtoMember(20)]
    public decimal? BankBSB { get; private set; }

    [ProtoMember(21)]
    public string? BankAccountNumber { get; private set; }

    [ProtoMember(22)]
    public string? AuthPerson { get; private set; }

    [ProtoMember(23)]
    public string? ClearingHouseId { get; private set; }

    [ProtoMember(24)]
    public bool IgnoreSuperThreshold { get; private set; }

    [ProtoMember(25)]
    public bool DelaySuper { get; private set; }

    [ProtoMember(26)]
    public bool IsLicensed { get; private set; }

    [ProtoMember(27)]
    public DateTimeOffset? CreatedAt { get; private set; }

    [ProtoMember(28)]
    public string? Creator { get; private set; }

    [ProtoMember(29)]
    public bool StpEnabled { get; private set; }

    [ProtoMember(30)]
    public Guid? BmsIdMask { get; private set; }

    [ProtoMember(31)]
    public string? BankAccountName { get; private set; }

    [ProtoMember(32)]
    public bool Archived { get; private set; }

    [ProtoMember(33)]
    public DateTime? LastActive { get; private set; }

    [ProtoMember(34)]
    public int? EmployerId { get; private set; }

    [ProtoMember(35)]
    public decimal PayrollTax { get; private set; }

    /// <summary>
    /// Both conditions are needed. GetOldBmsId and GetBmsId throw unless this is true.
    /// </summary>
    public bool IsStpReady => StpEnabled && BmsIdMask != null;

    public bool IsRecruiter => !IsLicensed;

    /// <summary>
    /// Local only, helps avoid database queries
    /// </summary>
    public void SetOptions(bool workcoverGrossOnly, bool payrollTaxGrossOnly)
    {
        this.workcoverGrossOnly = workcoverGrossOnly;
        this.payrollTaxGrossOnly = payrollTaxGrossOnly;
        optionsSet = true;
    }

    /// <summary>
    /// These option fields have no ProtoMember tag, so a deserialized copy has both flags false and
    /// AreOptionsSet false until SetOptions runs again.
    /// </summary>
    private bool workcoverGrossOnly;
    private bool payrollTaxGrossOnly;
    private bool optionsSet = false;

    /// <summary>
    /// Returns false flags when nothing was set, so callers should check AreOptionsSet to tell an
    /// unset flag from a false one.
    /// </summary>
    public (bool  WorkcoverGrossOnly, bool PayrollTaxGrossOnly) GetOptions() => (workcoverGrossOnly, payrollTaxGrossOnly);


    /// <summary>
    /// Exactly what it says on the tin.
    /// </summary>
    public bool AreOptionsSet() => optionsSet;
    

    /// <summary>
    /// A null, empty or whitespace-only BusinessName falls back to ContractorName. For example, a
    /// BusinessName of two spaces gives ContractorName.
    /// </summary>
    public string GetOfficialName() => 
        !string.IsNullOrWhiteSpace(BusinessName) ? BusinessName :  ContractorName;

    public void MakeIntoRecruiter() => IsLicensed = false;
    
    public void MakeIntoEmployer() => IsLicensed = true;

    public string GetOldBmsId(string orgCode)
    {
        if (!IsStpReady)
            throw new Exception("Employer is not STP ready");
        // The "N" format is 32 hex digits with no hyphens, and the org code overwrites the leading
        // characters. So orgCode "ab" over "0123…" gives "ab23…", and the length stays 32. An org
        // code longer than 32 characters makes Substring throw.
        var bmsIdToSync = BmsIdMask!.Value.ToString("N");
        bmsIdToSync = orgCode + bmsIdToSync.Substring(orgCode.Length);   // replacing the first few chars with orgcode

        // One specific org code paired with contractor Id 2 gets a fixed identifier instead of the
        // derived one.
        if (orgCode == "icomply.caboolture" && Id == 2)
        {
            bmsIdToSync = "qfmt1f3617ab45daba368ec70dc370d8";
        }
        return bmsIdToSync;
    }

    public string GetBmsId(string orgCode, DateTime payDate)
    {
        // Pay dates before this fixed cut-over use the org-prefixed form. Dates on or after it use
        // the 36-character hyphenated "D" GUID format.
        var cutOverDate = new DateTime(2024, 7, 1);
        if (!IsStpReady)
            throw new Exception("Employer is not STP ready");

        return payDate < cutOverDate 
            ? GetOldBmsId( orgCode)
            :BmsIdMask!.Value.ToString("D");
    }

    public Talredex.Workplace.Contractor ToTalredexContractor()
    {
        // ABN and postcode become strings, and null stays null. Phone prefers BusinessPhone and
        // falls back to ContactPhone only when BusinessPhone is null. A missing CreatedAt becomes
        // the current time, so repeated calls can give different values.
        return new Talredex.Workplace.Contractor(Id, EmployerId, ContractorName, BusinessName, ABN?.ToString(),BusinessStreet, BusinessCity, BusinessState, BusinessPostcode?.ToString(), 
            BusinessPhone??ContactPhone, BusinessEmail, Archived, CreatedAt ?? DateTimeOffset.Now, Creator);
    }

    public static Contractor CreateEmpty(int id, string name)
    {
        // Builds a placeholder with only an id and name. It is licensed (so not a recruiter), not
        // STP ready, and has a fixed placeholder CreatedAt and an empty contact name, contact
        // phone and business name. CreateEmptyRecruiter differs only by passing false for
        // isLicensed.
        return new Contractor(id, name, null, default,default, default, default, "","" ,null,"",null,null,null,null,null,null,null,null,null,null,null, default, default, default, true, new DateTime(1900, 1, 1), null, default, null, null, default, default, null, default);
    }

    public static Contractor CreateEmptyRecruiter(int id, string name)
    {
        return new Contractor(id, name, null, default, default, default, default, "", "", null, "", null, null, null, null, null, null, null, null, null, null, null, default, default, default, default, new DateTime(1900, 1, 1), null, default, null, null, default, default, null, default);
    }


    /// <summary>
    /// Looks up both gross-only flags by each contractor's Id and marks every contractor in the
    /// sequence as having options set. The objects are changed in place.
    /// </summary>
    public static void SetOptions(IEnumerable<Contractor> contractors, GlobalAppSettings settings)
    {
        foreach (var contractor in contractors)
        {
            contractor.SetOptions(settings.GetWorkcoverGrossOnly(contractor.Id), settings.GetPayrollTaxGrossOnly(contractor.Id));
        }
    }
}
