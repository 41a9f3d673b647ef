using System;
using System.Linq;

namespace Yummy.Hardware.Barcodes
{
	/// <summary>
	/// Code 128 set B as typed for the "Libre Barcode 128" font: each symbol value 0-94 is the
	/// ASCII character 32-126 (value 0, the space, is typed as Â), values 95-106 are the
	/// characters 195-206. The checksum is the start value plus each value times its position,
	/// modulo 103.
	/// </summary>
	public static class Code128
	{
		const int StartBValue = 104;
		const int StopValue = 106;

		public static readonly char StartCodeB = ValueToChar(StartBValue);
		public static readonly char StopCode = ValueToChar(StopValue);

		/// <summary>
		/// Only printable ASCII can be encoded in set B.
		/// </summary>
		public static bool HasValidChars(string data) => data != null && data.All(c => c >= 32 && c <= 126);

		public static char CalculateChecksum(string data)
		{
			if (!HasValidChars(data))
				throw new ArgumentException("Code128 set B can only hold printable ASCII characters");
			int sum = StartBValue;
			for (int i = 0; i < data.Length; i++)
			{
				sum += (data[i] - 32) * (i + 1);
			}
			return ValueToChar(sum % 103);
		}

		static char ValueToChar(int value) => value switch
		{
			0 => (char)194,
			< 95 => (char)(value + 32),
			_ => (char)(value + 100),
		};
	}
}
