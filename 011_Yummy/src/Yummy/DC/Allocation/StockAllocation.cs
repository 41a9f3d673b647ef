/*
 * Links a grower consignment line item id to a customer order line item id with a tray count and
 * status; all setters are private.
 */
namespace Yummy.DC.Allocation
{
    public class StockAllocation
    {
        public StockAllocation() { }
        public int Id { get; private set; }
        public int GrowerConsignmentLineItemId { get; private set; }
        public int CustomerOrderLineItemId { get; private set; }
        public int TrayCount { get; private set; }
        public StockAllocationStatus Status { get; private set; }
    }
}
