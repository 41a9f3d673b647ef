/*
 * These are bit flags: PayConditions with BasicIdentity is 1|8 = 9, and zero, HomeToHostOnly,
 * means none set.
 */
using System;

namespace Talredex.Worker;

[Flags]
public enum HostEmployeeAuthority
{
    HomeToHostOnly = 0,
    PayConditions = 1 << 0,
    EmploymentPeriods = 1 << 1,
    ContractorAssignment = 1 << 2,
    BasicIdentity = 1 << 3,
    SensitivePersonalDetails = 1 << 4,
    PayrollAndBankingDetails = 1 << 5
}
