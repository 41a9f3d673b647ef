namespace Yummy.Performance;

/// <summary>
/// A tray packer's day before the trays are counted in: hours packing, warnings and waste.
/// </summary>
public record EmptyTrayPacker(DateTime WorkDate, int EmployeeId, double HoursPacking, int WarningsReceived,
	int WarningsIssued, int? Experience, string ContractorName, string EmployeeName, double? WasteKgs);

/// <summary>
/// The trays of one punnet type a packer packed in a day.
/// </summary>
public record TrayPackerDetail(int EmployeeId, int PunnetTypeId, int TrayCount);

/// <summary>
/// The trays of one punnet type in a packer's day, with the fruit weight they hold.
/// </summary>
public record PerfTrayPackerPunnet(int PunnetTypeId, string PunnetName, int TrayCount, double Kgs);

/// <summary>
/// A tray packer's day with the trays packed, by punnet type.
/// </summary>
public record PerfTrayPacker(DateTime WorkDate, int EmployeeId, double HoursPacking, int WarningsReceived,
	int WarningsIssued, int? Experience, string ContractorName, string EmployeeName,
	PerfTrayPackerPunnet[] Punnets, double? WasteKgs)
{
	public double PackedKgs => Punnets.Sum(a => a.Kgs);
}
