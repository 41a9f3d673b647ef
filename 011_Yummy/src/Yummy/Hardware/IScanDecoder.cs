/*
 * Checks prefix characters and raw input, then decodes possibly null input into a Scancode.
 */
namespace Yummy.Hardware;


public interface IScanDecoder
{
	bool IsPrefix(char symbol);

	bool PossiblePrefix(char symbol);

	bool CanDecode(string? rawinput);

	Scancode Decode(string? input);
}
