/*
 * Positional record holding a rate keyed by division, activity and optional location, with
 * approval details.
 */
namespace Yummy.Payroll.Sessions;

public record BaseRate(
    int Id,
    string DivisionCode,
    int? LocationId,
    int ActivityId,
    string SessionTitle,
    string UnitName,
    decimal Rate,
    int PayBy,
    string ApprovedBy,
    DateTime ApprovedAt,
    string Notes);
