/*
 * Converts text to and from hex-digit strings through Encoding.Default and checks that input
 * contains only hex digits. ToHex gives uppercase pairs with no separators, and FromHex also
 * accepts dashed pairs as BitConverter writes them.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Yummy.Hardware
{
	public static class Hex
	{
		public static readonly string ValidChars = "0123456789ABCDEFabcdef";

		public static string FromHex(string hex)
		{
			hex = hex.Replace("-", "");
			// With an odd number of digits, the last digit is dropped by the integer division. A
			// pair that is not hex makes Convert.ToByte throw.
			byte[] raw = new byte[hex.Length / 2];
			for (int i = 0; i < raw.Length; i++)
			{
				raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return Encoding.Default.GetString(raw);
		}

		public static string ToHex(string text)
		{
			return BitConverter.ToString(Encoding.Default.GetBytes(text)).Replace("-", "");
		}

		// Using lazy loading because this is a static class.
		static readonly Lazy<Regex> invalidCharsRegex =
			 new Lazy<Regex>(() => new Regex("[^0-9a-fA-F]", RegexOptions.Compiled));

		/// <summary>
		/// An empty string has nothing to match, so it counts as valid.
		/// </summary>
		public static bool HasValidChars(string input)
		{
			return !invalidCharsRegex.Value.IsMatch(input);
		}
	}
}
