/*
 * Reverses HexEncoder. It turns hex digits back into text, trims '#' from both ends, and then
 * splits the type letter from the content.
 */
using System;

namespace Yummy.Hardware
{
	public class HexDecoder : IScanDecoder
	{
		const char prefix = '#';

		public bool CanDecode(string rawinput)
		{
			return Hex.HasValidChars(rawinput);
		}

		public Scancode Decode(string input)
		{
			return Scancode.FromTypeLabel(Hex.FromHex(input).Trim(prefix));
		}

		public bool IsPrefix(char symbol)
		{
			return symbol == prefix;
		}

		public bool PossiblePrefix(char symbol)
		{
			return this.IsPrefix(symbol);
		}
	}
}
