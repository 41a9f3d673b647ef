namespace Yummy.Work;

/// <summary>
/// A worker's tag number: the number an employee wears in a region. Id is the stored tag's key
/// (-1 for a new one).
/// </summary>
public record TagNumber(int Id, int Number, int EmployeeId, string Region);
