using Yummy.List;
using Yummy.Picking;

namespace ZensaRix.Performance.Track;

/// <summary>
/// The selected round of a cage, with its scans in the order they were made.
/// </summary>
public class CageOrbitVM(CageOrbit orbit, CageType[] cageTypes, IEnumerable<Location> locations, IEnumerable<Division> divisions, IEnumerable<TrayDefinition> trayDefinitions)
{
	public CageOrbit Orbit { get; } = orbit;
	public ICageScan[] Scans { get; } = orbit.Scans;
}

/// <summary>
/// One cage scan or weighing as listed.
/// </summary>
public class CageScanDisplay(ICageScan scan)
{
	public ICageScan Scan { get; } = scan;
}
