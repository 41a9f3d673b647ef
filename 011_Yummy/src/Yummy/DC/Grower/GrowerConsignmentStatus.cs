/*
 * Consignment stages numbered 0 to 4, from Packed through to Paid.
 */
namespace Yummy.DC.Grower;

public enum GrowerConsignmentStatus
{
	Packed = 0,
	Dispatched = 1,
	Arrived = 2,
	Finalised = 3,
	Paid = 4
}
