/*
 * Pairs a barcode type with its content and maps each type to one case-sensitive letter. Decoders
 * build it through FromTypeLabel, and encoders write it back through GetBarcodePrefix or ToString.
 * The two switch statements must be kept in step, or a type will not round-trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Hardware
{
	public class Scancode
	{
		public BarcodeType Type { get; private set; }

		public string Value { get; private set; }

		public Scancode(BarcodeType type, string value)
		{
			this.Type = type;
			this.Value = value;
		}

		/// <summary>
		/// Returns a barcode with a type code letter followed by the main content.
		/// </summary>
		public static Scancode FromTypeLabel(string typeLabel)
		{
			if (typeLabel == null)
				throw new ArgumentNullException("typeLabel");

			if (typeLabel.Length < 2)
				throw new ArgumentException("Label content must be at least 2 characters long", "typeLabel");

			// The first character sets the type, and everything after it becomes the value, for
			// example "T12" gives Tray with "12". An unmapped first letter gives type None rather
			// than throwing.
			var content = typeLabel.Substring(1);
			return new Scancode(GetBarcodeType(typeLabel[0]), content);
		}

		public override string ToString()
		{
			// A None type turns into a leading space, so the result is not readable by
			// FromTypeLabel.
			return $"{Scancode.GetBarcodePrefix(Type)}{Value}";
		}

		private static bool HasValidChars(IEnumerable<char> value)
		{
			return value.All(c => "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".Contains(c));
		}

		public static BarcodeType GetBarcodeType(char prefix)
		{
			// Case matters: 'B' is PunnetBox but 'b' is PunnetBoxTag, and 'n' maps to TagNumber
			// while 'N', 'S' and 'Y' have no type. Any character not listed, including digits,
			// gives None.
			switch (prefix)
			{
				case 'A': return BarcodeType.ActivityId;
				case 'B': return BarcodeType.PunnetBox;
				case 'b': return BarcodeType.PunnetBoxTag;
				case 'C': return BarcodeType.CageNumber;
				case 'c': return BarcodeType.BlockCell;
				case 'D': return BarcodeType.FieldRow;
				case 'E': return BarcodeType.EmployeeId;
				case 'F': return BarcodeType.FieldNumber;
				case 'G': return BarcodeType.FruitGrade;
				case 'H': return BarcodeType.Vehicle;
				case 'I': return BarcodeType.InnerQuantity;
				case 'J': return BarcodeType.PlantingBox;
				case 'K': return BarcodeType.WorkerTag;
				case 'L': return BarcodeType.TrayLabel;
				case 'M': return BarcodeType.PunnetTag;
				case 'n': return BarcodeType.TagNumber;
				case 'O': return BarcodeType.OuterQuantity;
				case 'P': return BarcodeType.PickingTrolley;
				case 'p': return BarcodeType.PickerNumber;
				case 'Q': return BarcodeType.Quantity;
				case 'q': return BarcodeType.ContainerQuantity;
				case 'R': return BarcodeType.Role;
				case 'r': return BarcodeType.BlockRow;
				case 'T': return BarcodeType.Tray;
				case 't': return BarcodeType.TeamTag;
				case 'U': return BarcodeType.Punnet;
				case 'V': return BarcodeType.Cultivar;
				case 'W': return BarcodeType.Warning;
				case 'w': return BarcodeType.WorkerId;
				case 'X': return BarcodeType.XLabel;
				case 'Z': return BarcodeType.Level2;
				default: return BarcodeType.None;
			}
		}

		public static char GetBarcodePrefix(BarcodeType type)
		{
			// This is the reverse of GetBarcodeType for every listed type. Any other value,
			// including None, gives a space, which RetroEncoder's checksum counts as zero.
			switch (type)
			{
				case BarcodeType.ActivityId: return 'A';
				case BarcodeType.PunnetBox: return 'B';
				case BarcodeType.PunnetBoxTag: return 'b';
				case BarcodeType.CageNumber: return 'C';
				case BarcodeType.BlockCell: return 'c';
				case BarcodeType.FieldRow: return 'D';
				case BarcodeType.EmployeeId: return 'E';
				case BarcodeType.FieldNumber: return 'F';
				case BarcodeType.FruitGrade: return 'G';
				case BarcodeType.Vehicle: return 'H';
				case BarcodeType.InnerQuantity: return 'I';
				case BarcodeType.PlantingBox: return 'J';
				case BarcodeType.WorkerTag: return 'K';
				case BarcodeType.TrayLabel: return 'L';
				case BarcodeType.PunnetTag: return 'M';
				case BarcodeType.TagNumber: return 'n';
				case BarcodeType.OuterQuantity: return 'O';
				case BarcodeType.PickingTrolley: return 'P';
				case BarcodeType.PickerNumber: return 'p';
				case BarcodeType.Quantity: return 'Q';
				case BarcodeType.ContainerQuantity: return 'q';
				case BarcodeType.Role: return 'R';
				case BarcodeType.BlockRow: return 'r';
				case BarcodeType.Tray: return 'T';
				case BarcodeType.TeamTag: return 't';
				case BarcodeType.Punnet: return 'U';
				case BarcodeType.Cultivar: return 'V';
				case BarcodeType.Warning: return 'W';
				case BarcodeType.WorkerId: return 'w';
				case BarcodeType.XLabel: return 'X';
				case BarcodeType.Level2: return 'Z';
				default: return ' ';
			}
		}
	}

}
