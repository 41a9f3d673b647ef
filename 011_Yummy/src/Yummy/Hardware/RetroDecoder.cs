using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Yummy.Hardware
{
	/// <summary>
	/// Decoder for our barcodes without any additional encoding such as Code128B or Free3of9.
	/// </summary>
	public class RetroDecoder : IScanDecoder
	{
		public const char PrefixChar = '%';
		public const string Prefix = "%";

		/// <summary>
		/// The minimum length of 4 is the '%' prefix, the type letter, at least one content
		/// character and the checksum.
		/// </summary>
		const int MinInputLength = 4;

		public static readonly char[] ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

		public bool CanDecode(string rawinput)
		{
			if (rawinput.Length < MinInputLength)
				return false;
			return rawinput[0] == PrefixChar;
		}

		public Scancode Decode(string input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			if (input.Length < MinInputLength)
				throw new ArgumentException($"Valid barcodes contain at least {MinInputLength} characters", "barcode");

			if (input[0] != PrefixChar)
				throw new ArgumentException($"Barcode must start with prefix '{PrefixChar}", "input");

			// Only the content is upper-cased, so lowercase content scans pass. The type letter keeps
			// its case, as a lowercase letter such as 'b' is a type of its own and, as in
			// RetroEncoder, adds 0 to the checksum.
			string barcode = input.Substring(1, 1) + input.Substring(2).ToUpper();	// Remove initial prefix and capitalise the content. Need to send scancodes with lowercase.

			if (!HasValidChars(barcode.ToUpper()))
				throw new ArgumentException("Invalid characters for barcode", "barcode");

			// The last character is the checksum and is left out of the returned label.
			string body = barcode.Substring(0, barcode.Length - 1);
			if (CalculateChecksum(body) != barcode.Last())
				throw new ArgumentException("Invalid barcode, checksum does not match", "barcode");

			return Scancode.FromTypeLabel(body);
		}

		public bool IsPrefix(char symbol)
		{
			return symbol == PrefixChar;
		}

		/// <summary>
		/// Sums the 1-based positions in ValidChars, modulo 36. For example "T12" gives 30+2+3=35,
		/// so the checksum is 'Z'. A character not in the set adds 0.
		/// </summary>
		public static char CalculateChecksum(IEnumerable<char> value)
		{
			int sum = value.Sum(c => Array.IndexOf(ValidChars, c) + 1);
			return ValidChars[sum % ValidChars.Length];
		}

		public static bool HasValidChars(IEnumerable<char> value)
		{
			return value.All(c => ValidChars.Contains(c));
		}

		public bool PossiblePrefix(char symbol)
		{
			return false;
		}
	}
}
