/*
 * Holds one employee's visa and passport expiry dates, either possibly null.
 */
using System;

namespace Yummy.Employees;

public record EmployeeExpiryRecord(
    int EmployeeId,
    string EmployeeName,
    string EmployerName,
    DateTime? VisaExpiry,
    DateTime? PassportExpiry);
