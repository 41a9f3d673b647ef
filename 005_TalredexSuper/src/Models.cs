/*
 * Plain records for the super fund catalogue: full fund details, stored catalogue rows with
 * refresh times, a catalogue summary, and insert, update and total counts from a refresh.
 */
namespace Talredex.Super;

public record SuperFundCatalogRecord(
    string Usi,
    string? Abn,
    string? Name,
    string? ElectronicServiceAddress,
    string? Bsb,
    string? AccountNumber,
    string? AccountName,
    string? Status
);

public record SuperFundCatalogRow(
    string Usi,
    string? Abn,
    string? Name,
    string? ElectronicServiceAddress,
    string? Status,
    DateTime? FvsFileDate,
    DateTimeOffset LastRefreshedAt
);

public record SuperFundCatalogStatus(
    int FundCount,
    DateTimeOffset? LastRefreshedAt,
    DateTime? FvsFileDate
);

public record SuperFundCatalogRefreshStats(int Inserted, int Updated, int Total);
