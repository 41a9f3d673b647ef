/*
 * Two configuration holders for an organisation. OrganisationInfo is the mutable full record: it
 * adds contractor and grower ids and an employee sequence to what Organisation carries, allows
 * three fields to be changed in place, and converts to either Organisation or
 * TalredexOrganisation. OrgConfig holds dated pay and timing settings set once in its constructor,
 * and derives three pay rates from DefaultPayRate.
 */
using System;
using Talredex;
using Talredex.Central;
using System.Runtime.CompilerServices;

namespace Yummy.Central
{
    public class OrganisationInfo
    {
        /// <summary>
        /// permissions, payrollEmail and employeeSequence default to null when omitted, and every
        /// argument is stored as given.
        /// </summary>
        public OrganisationInfo(string shortCode, string code, string freshSupplierCode, string name, int? primaryContractorId, int? primaryGrowerId, SemVersion currentFieldAppVersion, SemVersion currentFMSVersion, SemVersion yummyServiceVersion, string serverUrl, int seasonStartMonth, FeatureSet features, string[] permissions = null, string payrollEmail = null, string employeeSequence = null)
        {
            this.ShortCode = shortCode;
            this.Code = code;
            this.FreshSupplierCode = freshSupplierCode;
            this.Name = name;
            this.PrimaryContractorId = primaryContractorId;
            this.PrimaryGrowerId = primaryGrowerId;
            this.CurrentFieldAppVersion = currentFieldAppVersion;
            this.CurrentFMSVersion = currentFMSVersion;
            this.YummyServiceVersion = yummyServiceVersion;
            this.ServerUrl = serverUrl;
            this.SeasonStartMonth = seasonStartMonth;
            this.Features = features;
            this.Permissions = permissions;
            this.PayrollEmail = payrollEmail;
            this.EmployeeSequence = employeeSequence;
        }

        public string ShortCode { get; private set; }

        public string Code { get; private set; }

        public string FreshSupplierCode { get; private set; }

        public string Name { get; private set; }

        public int? PrimaryContractorId { get; private set; }

        public int? PrimaryGrowerId { get; private set; }

        public SemVersion CurrentFieldAppVersion { get; private set; }

        public SemVersion CurrentFMSVersion { get; private set; }

        public SemVersion YummyServiceVersion { get; private set; }

        public string ServerUrl { get; private set; }

        public int SeasonStartMonth { get; private set; }

        public FeatureSet Features { get; private set; }

        public string[] Permissions { get; private set; }

        public string PayrollEmail { get; private set; }

        public string EmployeeSequence { get; private set; }

        /// <summary>
        /// Replaces the value as given; no comparison with the current version is made.
        /// </summary>
        public void UpgradeFMS(SemVersion newVersion)
        {
            this.CurrentFMSVersion = newVersion;
        }

        public void UpgradeWindowsFieldApp(SemVersion newVersion)
        {
            this.CurrentFieldAppVersion = newVersion;
        }

        public void ChangeEmployeeSequence( string newSequence )
        {
            this.EmployeeSequence = newSequence;
        }

        public Organisation ToOrganisation()
        {
            // PrimaryContractorId, PrimaryGrowerId and EmployeeSequence have no counterpart in
            // Organisation and are left behind here.
            return new Organisation(ShortCode, Code, FreshSupplierCode, Name, CurrentFieldAppVersion, CurrentFMSVersion, YummyServiceVersion, ServerUrl, SeasonStartMonth, Features, Permissions, PayrollEmail);
        }

        public TalredexOrganisation ToTalredexOrganisation()
        {
            // Builds the same TalredexOrganisation as Organisation.ToTalredexOrg, with the fixed
            // "FarmDb" string in the fourth position.
            return new TalredexOrganisation(Code, Name, ShortCode, "FarmDb", Features);
        }
    }

    public class OrgConfig
    {
        /// <summary>
        /// Leaves every property at its default value; being private, it is reachable only from
        /// inside the class or through reflection.
        /// </summary>
        private OrgConfig() { }

        /// <summary>
        /// All fifteen values are copied into properties with private setters, so an OrgConfig
        /// cannot be changed after construction.
        /// </summary>
        public OrgConfig(DateTime effectiveDate, float syncExpiryDays, float warningExpiryDays, decimal defaultBondBoxAmount, decimal defaultTaxRatePercent, int maxContEmpBreakDays, decimal governmentGST, decimal defaultPayRate, float defaultLunchTime, decimal payPerKgMin, float minHoursBeforeAutoLunch, decimal? superRate, short? startOfSeason, decimal? pickingBonus, decimal? packingPunnetBonus)
        {
            this.EffectiveDate = effectiveDate;
            this.SyncExpiryDays = syncExpiryDays;
            this.WarningExpiryDays = warningExpiryDays;
            this.DefaultBondBoxAmount = defaultBondBoxAmount;
            this.DefaultTaxRatePercent = defaultTaxRatePercent;
            this.MaxContEmpBreakDays = maxContEmpBreakDays;
            this.GovernmentGST = governmentGST;
            this.DefaultPayRate = defaultPayRate;
            this.DefaultLunchTime = defaultLunchTime;
            this.PayPerKgMin = payPerKgMin;
            this.MinHoursBeforeAutoLunch = minHoursBeforeAutoLunch;
            this.SuperRate = superRate;
            this.StartOfSeason = startOfSeason;
            this.PickingBonus = pickingBonus;
            this.PackingPunnetBonus = packingPunnetBonus;
        }

        public DateTime EffectiveDate { get; private set; }

        public float SyncExpiryDays { get; private set; }

        public float WarningExpiryDays { get; private set; }

        public decimal DefaultBondBoxAmount { get; private set; }

        public decimal DefaultTaxRatePercent { get; private set; }

        public int MaxContEmpBreakDays { get; private set; }

        public decimal GovernmentGST { get; private set; }

        public decimal DefaultPayRate { get; private set; }

        public float DefaultLunchTime { get; private set; }

        public decimal PayPerKgMin { get; private set; }

        public float MinHoursBeforeAutoLunch { get; private set; }

        public decimal? SuperRate { get; private set; }

        /// <summary>
        /// SuperRate, StartOfSeason and the two bonuses are nullable, so null means no value was
        /// supplied, unlike the non-nullable fields which always hold a value.
        /// </summary>
        public short? StartOfSeason { get; private set; }

        public decimal? PickingBonus { get; private set; }

        public decimal? PackingPunnetBonus { get; private set; }

        /// <summary>
        /// Divides the casual rate by 1.25: with DefaultPayRate 25.00 the result is 20.00.
        /// </summary>
        public decimal MinimumPayRate { get => CasualPayRate / (decimal)1.25; }

        /// <summary>
        /// CasualPayRate is simply DefaultPayRate, and the other two derived rates read it, so
        /// DefaultPayRate drives all three.
        /// </summary>
        public decimal CasualPayRate { get => DefaultPayRate; }

        /// <summary>
        /// Adds 15% of the minimum rate on top of the casual rate: with DefaultPayRate 25.00, 20.00
        /// × 0.15 + 25.00 = 28.00.
        /// </summary>
        public decimal PieceWorkPayRate { get => MinimumPayRate * (decimal)0.15 + CasualPayRate; }
    }
}
