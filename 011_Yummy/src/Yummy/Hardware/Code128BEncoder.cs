/*
 * Turns a scancode into the text that a Code 128 B barcode font draws: '#', then the type letter,
 * then the content. The instance methods forward to the static ones, and those return an empty
 * string for null content.
 */
using System;
using System.Linq;

using Yummy.Hardware.Barcodes;

namespace Yummy.Hardware
{
	//https://en.wikipedia.org/wiki/Code_128#Bar_code_symbology
	public class Code128BEncoder : IBarcode1DEncoder
	{
		public const char PrefixChar = '#';
		public const string Prefix = "#";

		public string DisplayFont => "Libre Barcode 128";

		public string Encode(Scancode barcode)
		{
			return Encode(barcode.Type, barcode.Value);
		}

		public string EncodeWithStartAndStop(Scancode barcode)
		{
			return EncodeTo128BWithStartAndStop(barcode.Type, barcode.Value);
		}

		public static readonly int[] Code128Pos = { 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90 };


		public static string Encode(BarcodeType type, string content)
		{
			// A None type also returns "", so nothing is drawn for a scancode with no known type
			// letter.
			if (content == null || type == BarcodeType.None)
				return "";
			
			// Only ASCII letters and digits are allowed, so content such as "12-3" throws before
			// the prefix is added.
			if (!content.All(a => "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".Contains(a)))
				throw new ArgumentException("Invalid barcode content");

			string s;
			s = Scancode.GetBarcodePrefix(type) + content;
			return Prefix + s;
		}

		public static string EncodeTo128BWithStartAndStop(BarcodeType type, string content)
		{
			if (content == null)
				return "";

			var encoded = Encode(type, content);	// Without start/stop/checksum chars.
			// The checksum covers the '#' and the type letter as well as the content, so for Tray
			// "12" it is taken over "#T12". This matches Code128BDecoder, which checks everything
			// before the last character.
			char checksum = Code128.CalculateChecksum(encoded ?? "");
			return $"{Code128.StartCodeB}{encoded}{checksum}{Code128.StopCode}";
		}
	}
}
