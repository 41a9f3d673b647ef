using System;
using Yummy.Employees;
using Yummy.Central;
using Yummy.Types;
using Yummy.Contractors;

namespace Yummy.Payroll.Stp
{
    /// <summary>
    /// PAYER summary as at the time of closing the EventPayee
    /// </summary>
    public record StpPayEventQuick(string OrgName, DateTime RunDateTimeStamp, string StpVersion);
}
