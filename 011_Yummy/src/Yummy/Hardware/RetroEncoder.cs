/*
 * Builds Code 39 scan text: '%', the type letter, the uppercased content and one checksum
 * character. It can also wrap the result in '*' start and stop characters for the font.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Hardware
{
	public class RetroEncoder : IBarcode1DEncoder
	{
		public const char PrefixChar = '%';
		public const string Prefix = "%";

		public static readonly char[] ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

		public string DisplayFont => "Free 3 of 9";

		public string Encode(Scancode barcode)
		{
			return Encode(barcode.Type, barcode.Value);
		}

		public string EncodeWithStartAndStop(Scancode barcode)
		{
			return EncodeTo39WithStartAndStop(barcode.Type, barcode.Value);
		}

		public static string Encode(BarcodeType type, string content)
		{
			if (content == null)
				return "";

			// Only the content is uppercased, so a lowercase type letter like 'b' keeps its case.
			string s = Scancode.GetBarcodePrefix(type) + content.ToUpper();
			// The checksum excludes '%'. Each character adds its position in ValidChars plus one,
			// and characters not in the list add zero; the sum mod 36 picks the checksum
			// character. For Tray "12": T adds 30, 1 adds 2, 2 adds 3, the sum is 35, and the
			// result is 'Z', giving "%T12Z".
			char checksum = CalculateChecksum(s);
			return Prefix + s + checksum;
		}

		public static string EncodeTo39WithStartAndStop(BarcodeType type, string content)
		{
			if (content == null)
				return "";

			string e = Encode(type, content);
			return "*" + e + "*";
		}

		static char CalculateChecksum(IEnumerable<char> value)
		{
			int sum = value.Sum(c => Array.IndexOf(ValidChars, c) + 1);
			return ValidChars[sum % ValidChars.Length];
		}

	}
}
