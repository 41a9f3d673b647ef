/*
 * Reads QR scans that begin with a fixed URL prefix and parses the rest as a type letter plus
 * content, matching QRUrlEncoder's output.
 */
using System;

namespace Yummy.Hardware
{
	public class QRDecoder : IScanDecoder
	{
		public const string UrlPrefix = "talredex.com.au/";

		public bool CanDecode(string rawinput)
		{
			return rawinput.StartsWith(UrlPrefix);
		}

		public Scancode Decode(string input)
		{
			// Replace removes every occurrence of the prefix, not only the leading one.
			return Scancode.FromTypeLabel(input.Replace(UrlPrefix, ""));
		}

		public bool IsPrefix(char symbol)
		{
			return false;
		}

		public bool PossiblePrefix(char symbol)
		{
			return symbol == UrlPrefix[0];
		}
	}
}
