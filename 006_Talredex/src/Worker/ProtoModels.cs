/*
 * Plain immutable records with value equality: one pairs a status with a count, the other is a
 * flattened passport scan with identity, document and audit fields.
 */
using System;

namespace Talredex.Worker;

public record class WorkerStatusCount(string? Status, int Count);

public record class WorkerVisaCheck(
    Guid PassportGuid,
    long PassportId,
    long? WorkerId,
    string? ScanResult,
    string? CountryCode,
    string? Surname,
    string? GivenNames,
    string? Sex,
    DateTime? DateOfBirth,
    string? PassportNumber,
    DateTime? DateOfExpiry,
    DateTimeOffset? CreatedAt,
    string? Creator,
    string? OrgCode);
