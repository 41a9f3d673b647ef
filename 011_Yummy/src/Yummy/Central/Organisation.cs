/*
 * Read-only organisation model implementing IOrganisation: the constructor sets each property once
 * and all setters are private, so no property can be reassigned after creation. ToTalredexOrg
 * projects it onto the smaller TalredexOrganisation shape.
 */
using Talredex;
using Talredex.Central;

namespace Yummy.Central
{
    public class Organisation : IOrganisation
    {
        public Organisation(string shortCode, string code, string freshSupplierCode, string name, SemVersion currentFieldAppVersion, SemVersion currentFMSVersion, SemVersion yummyServiceVersion, string serverUrl, int seasonStartMonth, FeatureSet features, string[] permissions, string payrollEmail)
        {
            this.ShortCode = shortCode;
            this.Code = code;
            this.FreshSupplierCode = freshSupplierCode;
            this.Name = name;
            this.CurrentFieldAppVersion = currentFieldAppVersion;
            this.CurrentFMSVersion = currentFMSVersion;
            this.YummyServiceVersion = yummyServiceVersion;
            this.ServerUrl = serverUrl;
            this.SeasonStartMonth = seasonStartMonth;
            this.Features = features;
            // Stores the array reference itself, so later edits to the caller's array change
            // Permissions too.
            this.Permissions = permissions;
            this.PayrollEmail = payrollEmail;
        }

        public string ShortCode { get; private set; }

        public string Code { get; private set; }

        public string FreshSupplierCode { get; private set; }

        public string Name { get; private set; }

        public SemVersion CurrentFieldAppVersion { get; private set; }

        public SemVersion CurrentFMSVersion { get; private set; }

        public SemVersion YummyServiceVersion { get; private set; }

        public string ServerUrl { get; private set; }

        public int SeasonStartMonth { get; private set; }

        public FeatureSet Features { get; private set; }

        public string[] Permissions { get; private set; }

        public string PayrollEmail { get; private set; }

        public string DbType { get; private set; }

        public TalredexOrganisation ToTalredexOrg()
        {
            // Passes the fixed string "FarmDb" as the fourth argument and carries only code, name,
            // short code and features; versions, URL, season month, permissions and payroll email
            // are dropped.
            return new TalredexOrganisation(Code, Name, ShortCode, "FarmDb", Features);
        }
    }
}
