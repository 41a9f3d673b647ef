namespace Talredex.Central
{
    /// <summary>
    /// Canonical organisation record.
    ///
    /// An organisation has:
    ///   Code           — unique ID, e.g. "ORG-0001"
    ///   Name           — display name
    ///   ShortCode      — abbreviation for logins
    ///   Features       — per-app feature matrix
    ///   DbType         — which database engine this org uses (FarmDb, RetailDb, etc.)
    ///                    A missing value becomes "FarmDb".
    /// </summary>
    public record TalredexOrganisation(
        string      Code,
        string      Name,
        string      ShortCode,
        string      DbType,
        FeatureSet  Features
    ) : IOrganisation
    {
        // DB type constants
        public const string DbTypeFarm     = "FarmDb";
        public const string DbTypeVanilla  = "VanillaDb";
        public const string DbTypeRetail   = "RetailDb";
        public const string DbTypeEngineer = "EngineerDb";

        /// <summary>
        /// Redeclaring DbType replaces the positional property, so every construction passes
        /// through NormalizeDbType.
        /// </summary>
        public string DbType { get; init; } = NormalizeDbType(DbType);

        /// <summary>Missing values fall back to the default (FarmDb);
        /// any other value is kept as it is.</summary>
        public static string NormalizeDbType(string? dbType)
        {
            // Null, empty or whitespace-only input becomes FarmDb; any other string is returned
            // unchanged, even one outside the constants.
            if (!string.IsNullOrWhiteSpace(dbType)) return dbType!; // whatever was set
            // Fall back to Farm — the main legacy type
            return DbTypeFarm;
        }

        /// <summary>
        /// Uses the normalized DbType, so a summary never carries a blank database type.
        /// </summary>
        public OrgSumm ToSummary() => new OrgSumm(Code, Name, ShortCode, DbType);
    }



    /// <summary>Lightweight org summary without the feature set.</summary>
    public record OrgSumm(
        string Code,
        string Name,
        string ShortCode,
        string DbType
    ) : IOrganisation;
}
