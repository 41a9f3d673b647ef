/*
 * Pending buffer for deflation, constructed with size argument 65536.
 */
namespace ibex4.zip;

internal class DeflaterPending : PendingBuffer
{
    public DeflaterPending()
        : base(65536)
    {
    }
}
