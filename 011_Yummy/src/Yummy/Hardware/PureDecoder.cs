/*
 * Reads bare scans that have no prefix or checksum, where the first character is the type letter.
 * CanDecode only checks the length and the first character. Decode also checks every character and
 * then hands the text to Scancode.FromTypeLabel.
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
	public class PureDecoder : IScanDecoder
	{
		public const char PrefixChar = ' ';
		public const string Prefix = "";

		const int MinInputLength = 2;

		public static readonly char[] ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();

		public bool CanDecode(string rawinput)
		{
			// A null input throws NullReferenceException here. A body with characters like '-'
			// still passes and fails only later, in Decode.
			return rawinput.Length >= MinInputLength && this.PossiblePrefix(rawinput[0]);
		}

		public Scancode Decode(string input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			if (input.Length < MinInputLength)
				throw new ArgumentException($"Valid barcodes contain at least {MinInputLength} characters", "input");

			if (!PossiblePrefix(input[0]))
				throw new ArgumentException($"Scancode must start with a char type code");

			if (!HasValidChars(input))
				throw new ArgumentException("Invalid characters for barcode", "barcode");

			// For example, "T12" gives Tray "12". A letter with no mapping, such as 'N', gives
			// type None.
			return Scancode.FromTypeLabel(input);
		}

		public bool IsPrefix(char symbol)
		{
			return false;
		}

		public static bool HasValidChars(IEnumerable<char> value)
		{
			return value.All(c => ValidChars.Contains(c));
		}

		public bool PossiblePrefix(char symbol)
		{
			// Any ASCII letter counts, so uppercase or lowercase type letters can start a scan.
			return char.IsAsciiLetter(symbol);
		}
	}
}
