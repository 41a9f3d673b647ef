/*
 * Declares display state for a scanned picked container: tag, block, employee, sequence, container
 * type, and a fill factor held as a numerator over a denominator. It also has observable warnings,
 * an error, and a conversion to a ScannedPickRecord that takes the punnet types.
 */
using System.Collections.ObjectModel;
using Yummy.Agronomy;
using Yummy.Employees;
using Yummy.List;

namespace Yummy.Picking
{
    public interface IPickedContainerInfoDisplayVM
    {
        string? TagContent { get; }
        Block? Block { get; }
        EmployeeSummary? Employee { get; }
        int? SequenceId { get; }
        TrayDefinition? ContainerType { get; }
        int FillFactorNumerator { get; }
        int FillFactorDenominator { get; }
        ObservableCollection<WarningType> Warnings { get; }
        string? Error { get; }
        void AddWarning(WarningType warning);
        ScannedPickRecord ToScannedPickRecord(IEnumerable<PunnetType> punnetTypes);
    }
}
