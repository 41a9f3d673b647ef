/*
 * Orders payroll reports by ContractorId for non-generic sorting; if x is not an
 * IBusinessPayrollReport, the comparer throws.
 */
using System;
using System.Collections.Generic;
using Yummy.Payroll;

namespace ZensaRix.Financial
{
    class ContractorReportsComparer : System.Collections.IComparer
    {
        public int Compare(object? x, object? y)
        {
            if (x is IBusinessPayrollReport bpr)
            {
                // y is cast with no type check.
                if (bpr.ContractorId < (y as IBusinessPayrollReport)!.ContractorId)
                {
                    return -1;
                }
                else
                {
                    // Equal ids also land here, so this never returns 0.
                    return 1;
                }
            }
            else
                throw new Exception("You are using this comparer for the type it was not meant to be used with");
        }
    }
}
