/*
 * Wraps one entitlement summary for display and resolves its contractor name once, at
 * construction, from a lookup the caller supplies; the other properties read straight through to
 * the wrapped summary.
 */
using Yummy.Payroll;

namespace ZensaRix.People.Employees
{
    public class EmployeeEntitlementVM
    {
        public EmployeeEntitlementVM(PayeeEntitlementDisplay entitlement, IReadOnlyDictionary<int, string> contractorNames)
        {
            Entitlement = entitlement;
            // An id missing from the lookup gets a generated label instead, e.g. contractor id 12
            // shows as "Contractor 12".
            ContractorName = contractorNames.TryGetValue(entitlement.ContractorId, out string? name)
                ? name
                : $"Contractor {entitlement.ContractorId}";
        }

        public PayeeEntitlementDisplay Entitlement { get; }

        public string ContractorName { get; }

        public int ContractorId => Entitlement.ContractorId;

        public int EntitlementTypeId => Entitlement.EntitlementTypeId;

        public string Description => Entitlement.Description;

        public decimal Balance => Entitlement.Balance;

        public decimal Accrued => Entitlement.Accrued;

        public decimal Taken => Entitlement.Taken;
    }
}
