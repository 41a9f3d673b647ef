/*
 * View-model contracts for picking screens: a base with lookup lists and the selected block, a
 * traceable variant that adds trays and a scanned count, a simple variant that adds warning types,
 * and a per-tray contract whose id may be unset.
 */
using Nito.AsyncEx;
using Yummy.Agronomy;
using Yummy.Employees;
using Yummy.List;

namespace Yummy.Picking
{
  public interface IPickingVM
  {
    IEnumerable<TrayDefinition> Definitions { get; }
    IEnumerable<Cultivar> Cultivars { get; }
    IEnumerable<EmployeeSummary> Employees { get; }
    IEnumerable<Block> Blocks { get; }
    Block SelectedBlock { get; }
  }

  public interface ITraceablePickingVM : IPickingVM
  {
    IEnumerable<IPickingTrayVM> Trays { get; }

    int ScannedTrays { get; }
  }

  public interface ISimplePickingVM : IPickingVM
  {
    IEnumerable<WarningType> WarningTypes { get; }
  }

  public interface IPickingTrayVM
  {
    int? TrayId { get; set; }
    bool LookHere { get; set; }
  }
}
