using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Collections.Generic;
using System.Linq;
using Yummy.List;
using Yummy.Performance;

namespace Yummy.Alg;

/// <summary>
/// The tray counts that AssembleTrayPackerPerformance joins to each packer.
/// </summary>
public static partial class Performance
{
	/// <summary>
	/// A packer's trays by punnet type, with the fruit they hold: trays × punnets a tray × punnet
	/// grams / 1000. 10 trays of 12 × 250 g punnets hold 30 kg. An unknown punnet type weighs
	/// nothing (see LookupPunnet).
	/// </summary>
	public static PerfTrayPackerPunnet[] FindPackerPunnet(PunnetType[] punnets, IEnumerable<TrayPackerDetail> details, int employeeId) =>
		ArrayModule.Map(
			FuncConvert.FromFunc((System.Tuple<int, TrayPackerDetail[]> g) =>
			{
				var punnet = LookupPunnet(punnets, g.Item1);
				var trays = g.Item2.Sum(a => a.TrayCount);
				return new PerfTrayPackerPunnet(g.Item1, punnet.Description, trays, trays * punnet.DefaultTrayCount * punnet.Weight / 1000.0);
			}),
			ArrayModule.GroupBy(
				FuncConvert.FromFunc((TrayPackerDetail x) => x.PunnetTypeId),
				details.Where(a => a.EmployeeId == employeeId).ToArray()));
}
