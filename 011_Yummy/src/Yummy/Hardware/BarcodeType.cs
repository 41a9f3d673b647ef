/*
 * Barcode kinds, some carrying a label through the Display attribute. Only None has an explicit
 * value, so every later member is numbered by position, and inserting or reordering one shifts the
 * values of all members after it.
 */
namespace Yummy.Hardware;

using Yummy.Types.Attributes;

public enum BarcodeType
{
	/// <summary>
	/// Zero marks no barcode kind and is the default.
	/// </summary>
	None = 0,
	[Display("Activity")]
	ActivityId,
	[Display("Cage")]
	CageNumber,
	[Display("Employee")]
	EmployeeId,
	[Display("Field Numer")]
	FieldNumber,
	[Display("Grade")]
	FruitGrade,
	[Display("Vehicle")]
	Vehicle,
	InnerQuantity,
	[Display("Tray Number")]
	TrayLabel,
	[Display("Trolley Number")]
	PickingTrolley,
	Quantity,
	[Display("Scanner Role")]
	Role,
	Tray,
	Punnet,
	PunnetBox,
	[Display("Punnet Box")]
	PunnetBoxTag,
	Cultivar,
	Warning,
	XLabel,
	FieldRow,
	[Display("Planting Box")]
	PlantingBox,
	[Display("Worker Tag Number")]
	WorkerTag,
	/// <summary>
	/// Labels do not always follow member names: PunnetTag shows as Section Tag Number and
	/// PunnetBoxTag as Punnet Box.
	/// </summary>
	[Display("Section Tag Number")]
	PunnetTag,
	[Display("Team Tag Number")]
	TeamTag,
	Level2,
	OuterQuantity,
	ContainerQuantity,
	BlockRow,
	BlockCell,
	[Display("Worker Id")]
	WorkerId,
	[Display("Picker Number")]
	PickerNumber,
	[Display("Tag Number")]
	TagNumber,
	Unknown,
	Code39
}
