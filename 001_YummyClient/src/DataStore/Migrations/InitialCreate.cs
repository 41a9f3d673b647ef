/*
 * Builds and removes the local SQLite schema. Up creates two shared tables, Records for JSON
 * entities tagged by type and key and Syncs for per-type sync times and versions, then one table
 * per typed record set for picks, trays, sequences, timesheets, tray definitions, blocks, rows,
 * cells, locations and cultivars. Down drops the same twelve tables in exactly the reverse of Up's
 * order. Pick and timesheet times are INTEGER longs, while the Block, BlockRow and BlockCell dates
 * are DateTime values in TEXT columns, so the two kinds of time cannot be compared directly in
 * SQL.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Yummy.Client.DataStore.Migrations;

/// <summary>
/// The local farm database's first schema: the Records and Syncs tables of SqliteDataStore and
/// DbSyncHelper, and a table per typed record set with the columns the datastores' SQL reads and
/// writes. DateTimeOffset columns hold the binary (INTEGER) form.
/// </summary>
[DbContext(typeof(ClientDataStoreContext))]
[Migration("20250101000000_InitialCreate")]
public class InitialCreate : Migration
{
    /// <summary>
    /// Creates twelve tables and four indexes; no foreign keys are declared anywhere, so links
    /// between tables by id or guid are not enforced and deletes never cascade.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Id is an autoincrement surrogate key, so one entity can be stored under RecordGuid,
        // RecordId or both, each nullable; RecordType is the type name that separates the record
        // kinds sharing this table.
        migrationBuilder.CreateTable(
            name: "Records",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                RecordType = table.Column<string>(type: "TEXT", nullable: false),
                RecordGuid = table.Column<Guid>(type: "TEXT", nullable: true),
                RecordId = table.Column<int>(type: "INTEGER", nullable: true),
                Data = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table => table.PrimaryKey("PK_Records", x => x.Id));
        // RecordType leads the index, so guid lookups within one kind and scans of every record of
        // a kind can both use it.
        migrationBuilder.CreateIndex(name: "IX_Records_RecordType_RecordGuid", table: "Records", columns: new[] { "RecordType", "RecordGuid" });
        // Serves int-keyed kinds, such as employee summaries stored by EmployeeId.
        migrationBuilder.CreateIndex(name: "IX_Records_RecordType_RecordId", table: "Records", columns: new[] { "RecordType", "RecordId" });

        // One row per record type or store entry name; Version is nullable because
        // SqliteRecordSync's constructor leaves it null unless a version is given.
        migrationBuilder.CreateTable(
            name: "Syncs",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                RecordType = table.Column<string>(type: "TEXT", nullable: false),
                SyncTime = table.Column<long>(type: "INTEGER", nullable: false),
                Version = table.Column<long>(type: "INTEGER", nullable: true),
            },
            constraints: table => table.PrimaryKey("PK_Syncs", x => x.Id));

        // Keyed by guid with a nullable PickRecordId, so rows are told apart by guid alone. The
        // fill factor is held as an integer numerator and denominator rather than as one REAL.
        migrationBuilder.CreateTable(
            name: "PickRecord",
            columns: table => new
            {
                PickRecordGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                PickRecordId = table.Column<int>(type: "INTEGER", nullable: true),
                EmployeeId = table.Column<int>(type: "INTEGER", nullable: false),
                PickedAt = table.Column<long>(type: "INTEGER", nullable: false),
                UnitId = table.Column<int>(type: "INTEGER", nullable: false),
                FillFactorNumerator = table.Column<int>(type: "INTEGER", nullable: false),
                FillFactorDenominator = table.Column<int>(type: "INTEGER", nullable: false),
                NetWeight = table.Column<float>(type: "REAL", nullable: false),
                EmptyWeight = table.Column<float>(type: "REAL", nullable: false),
                ContainerCount = table.Column<int>(type: "INTEGER", nullable: false),
                BlockId = table.Column<int>(type: "INTEGER", nullable: false),
                RowId = table.Column<int>(type: "INTEGER", nullable: true),
                CellId = table.Column<int>(type: "INTEGER", nullable: true),
                StationName = table.Column<string>(type: "TEXT", nullable: true),
                Cage = table.Column<int>(type: "INTEGER", nullable: true),
                PayslipId = table.Column<int>(type: "INTEGER", nullable: true),
            },
            constraints: table => table.PrimaryKey("PK_PickRecord", x => x.PickRecordGuid));
        // Indexed for queries that filter or order by pick time.
        migrationBuilder.CreateIndex(name: "IX_PickRecord_PickedAt", table: "PickRecord", column: "PickedAt");

        // Each tray points at its pick through PickRecordGuid, but with no foreign key the pick's
        // existence is not checked and deleting a pick leaves its trays in place. EmptyWeight is
        // nullable here, unlike on PickRecord.
        migrationBuilder.CreateTable(
            name: "PickTray",
            columns: table => new
            {
                PickTrayGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                PickTrayId = table.Column<int>(type: "INTEGER", nullable: true),
                PickRecordGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                EmployeeId = table.Column<int>(type: "INTEGER", nullable: false),
                PickedAt = table.Column<long>(type: "INTEGER", nullable: false),
                TrayNumber = table.Column<int>(type: "INTEGER", nullable: false),
                EmptyWeight = table.Column<float>(type: "REAL", nullable: true),
            },
            constraints: table => table.PrimaryKey("PK_PickTray", x => x.PickTrayGuid));
        // Same time index as PickRecord's.
        migrationBuilder.CreateIndex(name: "IX_PickTray_PickedAt", table: "PickTray", column: "PickedAt");

        // Refers to its pick by guid in the same unenforced way as PickTray, and has no index on
        // PickedAt.
        migrationBuilder.CreateTable(
            name: "PickSequence",
            columns: table => new
            {
                PickSequenceGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                PickSequenceId = table.Column<int>(type: "INTEGER", nullable: true),
                PickRecordGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                EmployeeId = table.Column<int>(type: "INTEGER", nullable: false),
                PickedAt = table.Column<long>(type: "INTEGER", nullable: false),
                SequenceNumber = table.Column<int>(type: "INTEGER", nullable: false),
            },
            constraints: table => table.PrimaryKey("PK_PickSequence", x => x.PickSequenceGuid));

        // TimeSheetId is the key with no autoincrement annotation, so each row's id must come with
        // the record. IsPiecemeal is a bool held as INTEGER 0 or 1.
        migrationBuilder.CreateTable(
            name: "TimeSheet",
            columns: table => new
            {
                TimeSheetId = table.Column<int>(type: "INTEGER", nullable: false),
                SequenceId = table.Column<int>(type: "INTEGER", nullable: false),
                EmployeeId = table.Column<int>(type: "INTEGER", nullable: false),
                Timestamp = table.Column<long>(type: "INTEGER", nullable: false),
                StationName = table.Column<string>(type: "TEXT", nullable: true),
                ActivityId = table.Column<int>(type: "INTEGER", nullable: false),
                LunchTime = table.Column<float>(type: "REAL", nullable: true),
                IsPiecemeal = table.Column<bool>(type: "INTEGER", nullable: false),
                LocationId = table.Column<int>(type: "INTEGER", nullable: true),
            },
            constraints: table => table.PrimaryKey("PK_TimeSheet", x => x.TimeSheetId));

        // FruitWeight is a decimal in a TEXT column, as SQLite has no decimal type, while the
        // other weights here are REAL floats; the booleans are INTEGER columns.
        migrationBuilder.CreateTable(
            name: "TrayDefinition",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false),
                RangeStart = table.Column<int>(type: "INTEGER", nullable: false),
                RangeEnd = table.Column<int>(type: "INTEGER", nullable: false),
                IsRubbish = table.Column<bool>(type: "INTEGER", nullable: false),
                MaxWeight = table.Column<float>(type: "REAL", nullable: true),
                Description = table.Column<string>(type: "TEXT", nullable: true),
                EmptyWeight = table.Column<float>(type: "REAL", nullable: false),
                PayslipDesc = table.Column<string>(type: "TEXT", nullable: true),
                PossibleTheftMinutes = table.Column<int>(type: "INTEGER", nullable: true),
                FruitWeight = table.Column<decimal>(type: "TEXT", nullable: true),
                TrayType = table.Column<int>(type: "INTEGER", nullable: true),
                DivisionCode = table.Column<string>(type: "TEXT", nullable: true),
                ContainerName = table.Column<string>(type: "TEXT", nullable: true),
                CanPayPerInner = table.Column<bool>(type: "INTEGER", nullable: false),
            },
            constraints: table => table.PrimaryKey("PK_TrayDefinition", x => x.Id));

        // Dates here are DateTime values in TEXT columns, not INTEGER like the pick times;
        // EffectiveDate is required and ExpiryDate nullable. Area is a decimal held as TEXT.
        migrationBuilder.CreateTable(
            name: "Block",
            columns: table => new
            {
                BlockId = table.Column<int>(type: "INTEGER", nullable: false),
                FieldNumber = table.Column<int>(type: "INTEGER", nullable: false),
                Name = table.Column<string>(type: "TEXT", nullable: true),
                EffectiveDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                ExpiryDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                LocationId = table.Column<int>(type: "INTEGER", nullable: false),
                CultivarGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                PlantCount = table.Column<int>(type: "INTEGER", nullable: true),
                PlantedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                GrowerId = table.Column<Guid>(type: "TEXT", nullable: true),
                Area = table.Column<decimal>(type: "TEXT", nullable: true),
            },
            constraints: table => table.PrimaryKey("PK_Block", x => x.BlockId));

        // Refers to its block by BlockId without a declared foreign key; CultivarGuid is nullable
        // here though required on Block.
        migrationBuilder.CreateTable(
            name: "BlockRow",
            columns: table => new
            {
                RowId = table.Column<int>(type: "INTEGER", nullable: false),
                BlockId = table.Column<int>(type: "INTEGER", nullable: false),
                RowNumber = table.Column<int>(type: "INTEGER", nullable: false),
                RowName = table.Column<string>(type: "TEXT", nullable: true),
                EffectiveDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                ExpiryDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                CultivarGuid = table.Column<Guid>(type: "TEXT", nullable: true),
                Bay = table.Column<string>(type: "TEXT", nullable: true),
                LengthM = table.Column<int>(type: "INTEGER", nullable: false),
                PlantCount = table.Column<int>(type: "INTEGER", nullable: true),
            },
            constraints: table => table.PrimaryKey("PK_BlockRow", x => x.RowId));

        // Carries both RowId and BlockId, so a cell can be matched to its block without going
        // through BlockRow.
        migrationBuilder.CreateTable(
            name: "BlockCell",
            columns: table => new
            {
                CellId = table.Column<int>(type: "INTEGER", nullable: false),
                RowId = table.Column<int>(type: "INTEGER", nullable: false),
                BlockId = table.Column<int>(type: "INTEGER", nullable: false),
                CellNumber = table.Column<int>(type: "INTEGER", nullable: false),
                CellName = table.Column<string>(type: "TEXT", nullable: true),
                EffectiveDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                ExpiryDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                LengthM = table.Column<int>(type: "INTEGER", nullable: false),
                PlantCount = table.Column<int>(type: "INTEGER", nullable: true),
                // Read by PickTrayDatastore's tray-weight SQL.
                CultivarGuid = table.Column<Guid>(type: "TEXT", nullable: true),
            },
            constraints: table => table.PrimaryKey("PK_BlockCell", x => x.CellId));

        // Id is supplied with each row rather than autoincremented; Archived is a required INTEGER
        // flag.
        migrationBuilder.CreateTable(
            name: "Location",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false),
                Name = table.Column<string>(type: "TEXT", nullable: true),
                Timezone = table.Column<string>(type: "TEXT", nullable: true),
                Region = table.Column<string>(type: "TEXT", nullable: true),
                State = table.Column<string>(type: "TEXT", nullable: true),
                OrgCode = table.Column<string>(type: "TEXT", nullable: true),
                CostCentreCode = table.Column<string>(type: "TEXT", nullable: true),
                Archived = table.Column<bool>(type: "INTEGER", nullable: false),
            },
            constraints: table => table.PrimaryKey("PK_Location", x => x.Id));

        // Read by PickTrayDatastore's tray-weight SQL to find a cultivar's division.
        migrationBuilder.CreateTable(
            name: "Cultivar",
            columns: table => new
            {
                CultivarId = table.Column<Guid>(type: "TEXT", nullable: false),
                DivisionCode = table.Column<string>(type: "TEXT", nullable: true),
            },
            constraints: table => table.PrimaryKey("PK_Cultivar", x => x.CultivarId));
    }

    /// <summary>
    /// Undoes Up by dropping every table it created.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The list is Up's creation order reversed; with no foreign keys the order is not forced
        // by constraints.
        foreach (var table in new[] { "Cultivar", "Location", "BlockCell", "BlockRow", "Block", "TrayDefinition", "TimeSheet", "PickSequence", "PickTray", "PickRecord", "Syncs", "Records" })
        {
            migrationBuilder.DropTable(name: table);
        }
    }
}
