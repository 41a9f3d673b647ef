using System;
using System.Linq;

namespace Yummy.Hardware.Barcodes
{
	/// https://en.wikipedia.org/wiki/Code_128
	public class Code128BDecoder :IScanDecoder
	{
		const char Prefix = '#';

		public bool CanDecode(string rawinput)
		{
			if (string.IsNullOrWhiteSpace(rawinput)) return false;
			// The minimum is '#', one data character and the checksum character.
			if (rawinput.Length < 3) return false;				// too small to contain anything
			if (!IsPrefix(rawinput[0])) return false;			// starts with #
			// The first and last characters are excluded, so the checksum may be any character.
			return Code128.HasValidChars(rawinput.Substring(1, rawinput.Length - 2));	// no illegal chars inside bars
		}

		public Scancode Decode(string input)
		{
			if (!CanDecode(input))
				throw new ArgumentException("Input can not be decoded as Code128");

			// Remove checksum at the end
			var b128_data = input.Substring(0, input.Length - 1);
			// The checksum is computed over everything before it, including the '#', which matches
			// Code128BEncoder.
			if (Code128.CalculateChecksum(b128_data) != input.Last())
				throw new ArgumentException("Cheksum does not match");

			// Remove prefix at front
			var barcode = b128_data.Substring(1);

			// An unknown type letter yields None rather than an error.
			return new Scancode(Scancode.GetBarcodeType(barcode[0]), barcode.Substring(1));
		}

		public bool IsPrefix(char symbol)
		{
			return symbol == Prefix;
		}

		public bool PossiblePrefix(char symbol)
		{
			return false;
		}
	}

}
