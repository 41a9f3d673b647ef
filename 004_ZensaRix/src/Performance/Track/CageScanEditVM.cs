using System.Collections.ObjectModel;
using System.Windows.Data;
using Yummy.List;
using Yummy.Picking;
using Yummy.Types;

namespace ZensaRix.Performance.Track;

/// <summary>
/// The form for adding a cage weighing by hand: the cage number, its type, the time on the work
/// date and the gross weight.
/// </summary>
public class CageScanEditVM : BindableBase
{
	private DateTime workDate;
	private string scanType = "weigh";
	private string? cageNumberText;
	private string? timeText;
	private string? grossWeightText;

	/// <summary>
	/// A weighing records no location, division or tray definition, so those lists are not kept.
	/// </summary>
	public CageScanEditVM(IEnumerable<CageType> cageTypes, IEnumerable<Location> locations, IEnumerable<Division> divisions, IEnumerable<TrayDefinition> trayDefinitions)
	{
		CageTypesCV = new ListCollectionView(new ObservableCollection<CageType>(cageTypes));
	}

	public ListCollectionView CageTypesCV { get; }
	public DateTime WorkDate => workDate;
	public string ScanType => scanType;
	public string? CageNumberText { get => cageNumberText; set { cageNumberText = value; RaisePropertyChanged(nameof(CageNumberText)); } }
	public string? TimeText { get => timeText; set { timeText = value; RaisePropertyChanged(nameof(TimeText)); } }
	public string? GrossWeightText { get => grossWeightText; set { grossWeightText = value; RaisePropertyChanged(nameof(GrossWeightText)); } }

	/// <summary>
	/// Starts a fresh entry on the work date: the inputs are emptied and the first cage type chosen.
	/// </summary>
	public void New(DateTime workDate, string scanType)
	{
		this.workDate = workDate.Date;
		this.scanType = scanType;
		CageNumberText = null;
		TimeText = null;
		GrossWeightText = null;
		CageTypesCV.MoveCurrentToFirst();
		RaisePropertyChanged(nameof(WorkDate));
		RaisePropertyChanged(nameof(ScanType));
	}

	/// <summary>
	/// Builds the weighing from the inputs. The first bad input gives the error and no message,
	/// e.g. a cage number that is not a positive whole number, or a time like "25:00".
	/// </summary>
	public bool Read(out CageWeighedEvent? message, out string? error)
	{
		message = null;
		if (!int.TryParse(CageNumberText, out var cageNumber) || cageNumber <= 0)
			error = "check the cage number";
		else if (CageTypesCV.CurrentItem is not CageType cageType)
			error = "select a cage type";
		else if (!DateTime.TryParse($"{workDate:yyyy-MM-dd} {TimeText}", out var scannedAt))
			error = "check the time";
		else if (!decimal.TryParse(GrossWeightText, out var grossWeight) || grossWeight <= 0)
			error = "check the gross weight";
		else
		{
			error = null;
			// The station is this computer, as the envelope's station is.
			message = new CageWeighedEvent(Guid.NewGuid(), cageNumber, cageType.CageTypeId, new DateTimeOffset(scannedAt), grossWeight, Environment.MachineName);
		}
		return message != null;
	}
}
