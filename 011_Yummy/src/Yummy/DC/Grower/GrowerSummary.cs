/*
 * Holds a read-only view of a grower's name, abbreviation, notes, active and no-delivery-charge
 * flags, code and contact numbers. It leaves out the cost, loan and banking fields that Grower
 * carries, and its setters are private.
 */
namespace Yummy.DC.Grower
{
    public class GrowerSummary
    {
        public GrowerSummary() { }
        public int ID { get; private set; }
        public string Name { get; private set; }
        public string Abbreviation { get; private set; }
        public string Notes { get; private set; }
        public bool IsActive { get; private set; }
        public bool NoDeliveryCharge { get; private set; }
        public string Email { get; private set; }
        public string Code { get; private set; }
        public string PhoneNumber { get; private set; }
        public string FaxNumber { get; private set; }
        public string MobileNumber { get; private set; }
    }
}
