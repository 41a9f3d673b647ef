/*
 * Hex-encodes '#', the type letter, the value and a trailing newline.
 */
using System;

namespace Yummy.Hardware
{
	public class HexEncoder : IScanEncoder
	{
		const char prefix = '#';

		public string Encode(Scancode scancode)
		{
			char type = Scancode.GetBarcodePrefix(scancode.Type);
			return Hex.ToHex($"{prefix}{type}{scancode.Value}\n");
		}
	}
}
