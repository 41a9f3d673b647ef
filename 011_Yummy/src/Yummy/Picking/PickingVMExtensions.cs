/*
 * Extension methods that check a picking view model's scanned trays, employee input and block
 * input. CheckForTheft asks PickTray.DetectTheft for double-scanned trays and returns a (detected,
 * doubles) pair. That pair matches the inputs of ComposeTheftInfo, which builds a message and
 * flags matching trays, and of MarkTraysAsStolen, which resets and reapplies the LookHere flags.
 * TraysAreMixed and ContainersMatchField test the scanned trays against the tray definitions for
 * the block's division. ValidateEmployee and ValidateBlock look input up in the view model's
 * lists.
 */
namespace Yummy.Picking;

using Yummy.Employees;
using Yummy.Agronomy;
using System.Text.Json;
using Yummy.List;

public static class PickingVMExtensions
{
    public static async Task<(bool detected, IEnumerable<PickTray> doubles)> CheckForTheft(
        this ITraceablePickingVM vm, IEnumerable<PickTray> weighIns)
    {
        // Only trays with a TrayId are passed, as plain ids, along with the definitions, cultivars
        // and selected block.
        var detections = PickTray.DetectTheft(weighIns, vm.Definitions, vm.Cultivars , vm.SelectedBlock,
            vm.Trays.Where(a => a.TrayId.HasValue).Select(a => a.TrayId!.Value).ToArray()
        );

        return detections;
    }


    public static string? ComposeTheftInfo(this ITraceablePickingVM vm, bool detected, IEnumerable<PickTray> doubleScannedTrays)
    {
        string theftInfo = null;

        if (detected is false)
            return null;

        // Only matching trays are set to LookHere here; the others keep their previous flag.
        foreach (var t in vm.Trays)
        {
            var match = doubleScannedTrays.FirstOrDefault(a => a.TrayNumber == t.TrayId);
            if (match is not null)
            {
                t.LookHere = true;
                // The minutes since the earlier scan are rounded to two places, away from zero, so
                // 2.125 becomes 2.13; an unknown employee leaves the name empty.
                string trayInfo =
                    $"Tray {t.TrayId} scanned {Math.Round((DateTimeOffset.Now - match.PickedAt).TotalMinutes, 2, MidpointRounding.AwayFromZero)} " +
                    $"min ago by {match.EmployeeId} {(vm.Employees.FirstOrDefault(a => a.EmployeeId == match.EmployeeId))?.DisplayName}";

                // Entries are joined with ", "; if no tray matches, the result stays null.
                if (string.IsNullOrWhiteSpace(theftInfo))
                    theftInfo = trayInfo;
                else
                    theftInfo = theftInfo + ", " + trayInfo;
            }
        }

        return theftInfo;
    }

    public static void MarkTraysAsStolen(this ITraceablePickingVM vm, bool detected, IEnumerable<PickTray> doubleScannedTrays)
    {
        // Null entries are skipped. When detected, each tray is cleared first, so only the current
        // doubles stay flagged.
        var trays = vm.Trays.ToList();

        if (detected is false)
        {
            foreach (var t in trays)
            {
                if (t is not null)
                    t.LookHere = false;
            }
        }
        else
        {
            foreach (var t in trays)
            {
                if (t is null) continue;
                t.LookHere = false;
                var match = doubleScannedTrays.FirstOrDefault(a => a.TrayNumber == t.TrayId);
                if (match is not null)
                {
                    t.LookHere = true;
                }
            }
        }
    }

    public static bool TraysAreMixed(this ITraceablePickingVM vm)
    {
        if (vm.ScannedTrays == 0)
            return false;

        if (vm.SelectedBlock is null) return false;
        var divCode = Division.GetDivisionCode(vm.Cultivars, vm.SelectedBlock);

        // A load that holds both rubbish and ordinary containers counts as mixed; trays without an
        // id are ignored, and no block or no scans is never mixed.
        var hasRubbish = vm.Trays.Any(a => (a.TrayId.HasValue && TrayDefinition.IsRubbishContainer(a.TrayId.Value, divCode, vm.Definitions)));
        var hasContainers = vm.Trays.Any(a => (a.TrayId.HasValue && !TrayDefinition.IsRubbishContainer(a.TrayId.Value, divCode, vm.Definitions)));
        if (hasRubbish && hasContainers)
            return true;

        // Otherwise, mixed means more than one distinct payslip description. Trays with no
        // matching definition drop out, so two trays that share a description plus one undefined
        // tray are not mixed.
        var trayTypes = vm.Trays.Where(a => a.TrayId.HasValue).Select(a => TrayDefinition.FromTrayNumber(a.TrayId!.Value, vm.Definitions, divCode)?.PayslipDesc)
            .Where(a => a != null).Distinct();
        return trayTypes.Count() > 1;
    }

    public static bool ContainersMatchField(this ITraceablePickingVM vm)
    {
        if (vm.SelectedBlock is null)
            return true;
        if (vm.ScannedTrays == 0)
            return true;
        var divCode = Division.GetDivisionCode(vm.Cultivars, vm.SelectedBlock);
        foreach (var tray in vm.Trays)
        {
            if (tray.TrayId.HasValue)
            {
                // Any scanned id without a definition for the block's division fails the check at
                // once; no block or no scans passes.
                var trayDef = TrayDefinition.GetDefinition(tray.TrayId!.Value, divCode, vm.Definitions);
                if (trayDef == null)
                    return false;
            }
        }

        return true;
    }

    public static (bool recognized, EmployeeSummary? employee) ValidateEmployee(this IPickingVM vm, int employeeId)
        => validateEmployee(vm.Employees, employeeId);

    static (bool recognized, EmployeeSummary? employee) validateEmployee(IEnumerable<EmployeeSummary>? employees, int employeeId)
    {
        // Ids of zero or below, or a missing list, are never recognized.
        if (employees == null || employeeId <= 0)
            return (false, null);
        var emp = employees.FirstOrDefault(a => a.EmployeeId == employeeId);
        return (emp != null, emp);
    }


    public static (bool recognized, Block? Block) ValidateBlock(this IPickingVM vm, string input)
        => validateField(vm.Blocks, input);
    static (bool recognized, Block? Block) validateField(IEnumerable<Block>? blocks, string input)
    {
        if (blocks == null || blocks.Count() == 0)
            return (false, null);

        if (string.IsNullOrWhiteSpace(input))
            return (false, null);

        // The first character must be a digit, so " 12" and "-3" are refused before parsing.
        if (!string.IsNullOrWhiteSpace(input) && !Char.IsDigit(input[0]))
            return (false, null);

        var blockNumber = 0;
        // "12" finds the block with field number 12; "12a" or a number beyond int range fails to
        // parse and is refused.
        if (int.TryParse(input, out blockNumber))
        {
            var block = blocks.FirstOrDefault(a => a.FieldNumber == blockNumber);
            if (block == null)
                return (false, null);
            return (true, block);
        }
        return (false, null);
    }

}
