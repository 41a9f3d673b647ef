/*
 * Turns a Scancode into its string form.
 */
namespace Yummy.Hardware;

public interface IScanEncoder
{
	string Encode(Scancode barcode);
}
