/*
 * Treats a scan made only of digits as a tray number. Decode returns a Tray scancode that holds
 * the untrimmed input, or a None scancode with an empty value when the text is not all digits.
 */
using System;
using System.Linq;

namespace Yummy.Hardware
{
	public class CheapTrayDecoder : IScanDecoder
	{
		public bool CanDecode(string rawinput)
		{
			return rawinput.Trim().All(a => char.IsDigit(a));
		}

		public Scancode Decode(string input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			if (this.CanDecode(input))
			{
				int tray;
				if (int.TryParse(input.Trim(), out tray))
				{
					return new Scancode(BarcodeType.Tray, input);
				}
				else
				{
					// Reached when the text is all digits but too large for an int, for example
					// "99999999999".
					throw new ArgumentException("Scancode too long");
				}
			}
			return new Scancode(BarcodeType.None, "");
		}

		public bool IsPrefix(char symbol)
		{
			return false;
		}

		public bool PossiblePrefix(char symbol)
		{
			return char.IsDigit(symbol);
		}
	}
}
