namespace Yummy.Employees;

/// <summary>
/// A donga (cabin) that workers are housed in, with its rent and bond per occupant.
/// </summary>
public record Donga(
    int DongaId,
    string DongaNumber,
    int Capacity,
    decimal WeeklyRentPerOccupant,
    decimal DefaultBond,
    string Description,
    int LocationId);

/// <summary>
/// One employee's stay in a donga; the key and agreement facts are updated during the stay.
/// </summary>
public class DongaOccupancyRecord
{
    public DongaOccupancyRecord(int recordId, int dongaId, int employeeId, DateTime assignedAt, DateTime? unassignedAt,
        decimal weeklyRent, decimal bondRentToCollect, bool rentalAgreementSigned, DateTime? keyIssuedOn, DateTime? keyReturnedOn)
    {
        RecordId = recordId;
        DongaId = dongaId;
        PersonId = employeeId;
        AssignedAt = assignedAt;
        UnassignedAt = unassignedAt;
        WeeklyRent = weeklyRent;
        BondRentToCollect = bondRentToCollect;
        RentalAgreementSigned = rentalAgreementSigned;
        KeyIssuedOn = keyIssuedOn;
        KeyReturnedOn = keyReturnedOn;
    }

    public int RecordId { get; set; }
    public int DongaId { get; set; }
    public int PersonId { get; set; }
    public DateTime AssignedAt { get; set; }
    public DateTime? UnassignedAt { get; set; }
    public decimal WeeklyRent { get; set; }
    public decimal BondRentToCollect { get; set; }
    public bool RentalAgreementSigned { get; set; }
    public DateTime? KeyIssuedOn { get; set; }
    public DateTime? KeyReturnedOn { get; set; }
}
