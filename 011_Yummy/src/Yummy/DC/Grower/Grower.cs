/*
 * Holds a grower's name, codes, depot costs per tray and pallet, loan balance, per-tray
 * repayments, and contact and banking details as a plain mutable record. Every property has a
 * public setter and the class has only a parameterless constructor, so instances are filled one
 * field at a time. GrowerSummary carries a read-only subset of these fields.
 */
namespace Yummy.DC.Grower
{
    public class Grower
    {
        public Grower() { }
        public int ID { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public decimal TrayCostToDepot { get; set; }
        public decimal PalletCostToDepot { get; set; }
        public string Notes { get; set; }
        public bool IsActive { get; set; }
        public decimal LoanOutstanding { get; set; }
        public decimal PerTrayRepayments { get; set; }
        public bool NoDeliveryCharge { get; set; }
        public string Email { get; set; }
        public string StreetAddress { get; set; }
        public string Suburb { get; set; }
        public string State { get; set; }
        public string GrowerCode { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string MobileNumber { get; set; }
        public string BankName { get; set; }
        public string BankAccountName { get; set; }
        public string BankStateBranchNumber { get; set; }
        public string BankAccountNumber { get; set; }
        public string AustralianBusinessNumber { get; set; }
        public string PostCode { get; set; }
    }
}
