/*
 * Reads scans made of '#', a type letter and content, with no checksum. The '#' is removed, the
 * rest is checked against ASCII letters and digits, and then it goes to Scancode.FromTypeLabel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Yummy.Hardware
{
	/// <summary>
	/// Decoder for our barcodes without any additional encoding such as Code128B or Free3of9.
	/// </summary>
	public class StandardDecoder : IScanDecoder
	{
		public const char PrefixChar = '#';
		public const string Prefix = "#";

		/// <summary>
		/// Three characters leave at least a type letter and one content character once the '#' is
		/// removed, which FromTypeLabel requires.
		/// </summary>
		const int MinInputLength = 3;

		public static readonly char[] ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();

		public bool CanDecode(string rawinput)
		{
			// Only the length and the first character are checked here. Decode can still throw on
			// invalid body characters.
			return rawinput.Length >= MinInputLength && rawinput[0] == PrefixChar;
		}

		public Scancode Decode(string input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			if (input.Length < MinInputLength)
				throw new ArgumentException($"Valid barcodes contain at least {MinInputLength} characters", "barcode");

			if (input[0] != PrefixChar)
				throw new ArgumentException($"Scancode must start with prefix '{PrefixChar}", "input");

			string barcode = input.Substring(1);    // Remove initial prefix

			// The check runs after removing the prefix, so the '#' itself is never tested. For
			// example, "#T12" becomes "T12" and decodes to Tray "12".
			if (!HasValidChars(barcode))
				throw new ArgumentException("Invalid characters for barcode", "barcode");

			return Scancode.FromTypeLabel(barcode);
		}

		public bool IsPrefix(char symbol)
		{
			return symbol == PrefixChar;
		}

		public static bool HasValidChars(IEnumerable<char> value)
		{
			return value.All(c => ValidChars.Contains(c));
		}

		public bool PossiblePrefix(char symbol)
		{
			// A '#' prefix is always required, so no other first character can start one of these
			// scans.
			return false;
		}
	}

}
