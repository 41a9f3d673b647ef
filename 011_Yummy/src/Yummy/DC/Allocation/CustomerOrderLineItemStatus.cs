/*
 * Order line and stock statuses share values 1 to 4 and differ only at zero.
 */
namespace Yummy.DC.Allocation;

public enum CustomerOrderLineItemStatus
{
	Unallocated = 0,
	Allocated = 1,
	Priced = 2,
	KnockedOut = 3,
	Accepted = 4
}

public enum StockAllocationStatus
{
	InStock = 0,
	Allocated = 1,
	Priced = 2,
	KnockedOut = 3,
	Accepted = 4
}
