/*
 * A scan encoder that also names a display font and encodes with start and stop included.
 */
namespace Yummy.Hardware;

public interface IBarcode1DEncoder : IScanEncoder
{
	string DisplayFont { get; }

	string EncodeWithStartAndStop(Scancode barcode);

}
