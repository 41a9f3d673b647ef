using Yummy.App;
using Yummy.Picking;

namespace Yummy.Performance;

public class HortAward2022 : IPayCalculator
{
	/// <summary>
	/// Controls how pieceRate hourly rates are calculated.
	/// </summary>
	public enum RateHandlingModes
	{
		/// <summary>
		/// Hourly rate is always just the level-1 rate.
		/// A casual with a 11kg/hr expert doing 18kg/hr makes 15.03/hr (avg $0.834/kg)
		/// Perm discards would convert this to a straight $18.30 /hour (level-1 * 115% + 25% loading).
		/// Perm Perf should be merged [discards added to performance]
		/// </summary>
		StraightRates,
		/// <summary>
		/// The casual worker works an hour at the rate informed by the casualLoading table.
		/// This avoids the negative values in the EFT Tool XLSs, but reduces the rate paid to
		/// new (less competent) casuals doing low mph. A casual starting out working at 11kg/hr
		/// would only be getting paid 12.60 an hour, but the EFT Tool reports -2.43/hr .
		/// </summary>
		LoadedRates,
		/// <summary>
		/// The worker is paid at the rate determined by the level, regardless of casual/perm.
		/// A casual doing 11 kg/hr with no experience would be 15.03/hr, whereas a perm at
		/// 18kg/hr would gain 2.52/hr
		/// </summary>
		LevelledRates
	}

	/// <summary>
	/// Controls how PieceRate quantities are priced.
	/// </summary>
	public enum RateCalculatingStrategy
	{
		/// <summary>
		/// default behaviour.
		/// To make sure that the qty priced is still based on the Level1 qty/hr, choose this option, over Primary.
		/// </summary>
		Level1,
		/// <summary>
		/// Price Primary using total qty and total hours over selected workers.
		/// </summary>
		Primary,
		/// <summary>
		/// Average the prices of the level-rates sets on individual workers
		/// </summary>
		Average
	}
	public static RateHandlingModes GetMode(string payMode)
	{
		// Strips an optional "PieceRateMode:" prefix. Any unrecognised value falls back to
		// StraightRates. payMode must not be null.
		var str = payMode.StartsWith("PieceRateMode:") ? payMode["PieceRateMode:".Length..] : payMode;
		return str switch
		{
			"StraightRates" => RateHandlingModes.StraightRates,
			"LoadedRates" => RateHandlingModes.LoadedRates,
			"LevelledRates" => RateHandlingModes.LevelledRates,
			_ => RateHandlingModes.StraightRates
		};
	}

	public static HortAward2022 Create(ISessionStats session, decimal referenceHourlyRate, GlobalAppSettings settings)
	{
		var mode = GetMode(session.GetPayMode(settings));
		return new(referenceHourlyRate, mode, settings);
	}
	private readonly decimal referenceHourlyRate;
	private readonly RateHandlingModes rateHandlingMode;
	private readonly GlobalAppSettings settings;

	/// <param name="rateHandlingMode">
	/// <para>
	/// <see cref="RateHandlingModes.LoadedRates" /> to limit peformance with the "casualLoading" factors,
	/// or <see cref="RateHandlingModes.StraightRates" /> to pay <see cref="RateHandlingModes.LoadedRates" />
	/// base per-hour rate.
	/// </para>
	/// <para>
	/// Having a PieceRateMode nullable bool added set to false indicates that <see cref="RateHandlingModes.StraightRates" />
	/// are to be paid.
	/// </para>
	/// <para>
	/// BUT NOTE – Absence of a StraightRate flag does not indicate that we should pay <see cref="RateHandlingModes.LoadedRates" />,
	/// since payroll was previously reconciled by filling in time logs on EFT to make piecework mph equal to <see cref="RateHandlingModes.LoadedRates" />
	/// rates.
	/// </para>
	/// </param>
	public HortAward2022(decimal referenceHourlyRate, RateHandlingModes rateHandlingMode, GlobalAppSettings settings)
	{
		this.referenceHourlyRate = referenceHourlyRate;
		this.rateHandlingMode = rateHandlingMode;
		this.settings = settings;
	}

	public decimal ReferenceHourlyRate => referenceHourlyRate;

	public decimal PermanentLevel1 => settings.HourlyRateBase;

	public decimal CasualLevel1 => settings.HourlyRateCasual1;

	public RateHandlingModes RateHandlingMode => rateHandlingMode;

	/// <summary>
	/// Set hourly rate if PieceRate hourly rate is lower, or set to 0 if not eligible for piece-rate.
	/// </summary>
	public static (bool didAdjust, decimal PayAs) ApplyMinimumFloor(IPerfWorker perf)
	{
		// A period is adjusted if any child worker was adjusted, and its pay is the sum of the
		// children's pay.
		if (perf is IPerfWorkerPeriod p)
		{
			var res = p.PerfWorkers.Select(ApplyMinimumFloor);
			return (res.Any(a => a.didAdjust), res.Sum(a => a.PayAs));
		}
		// Piece pay, never flagged as adjusted.
		if (!IsPaidByTheHour(perf))
		{
			return (false, perf.PayIfPieceRate);
		}

		// Only counts as adjusted when a piece-eligible, non-hourly worker was lifted to the
		// hourly floor.
		return (
			!perf.IsPaidHourly && perf.CanPieceWork,
			perf.PayIfHourly
		);
	}

	/// <summary>
	/// Zero hours never counts as hourly. When piece value per hour equals the hourly rate, the
	/// worker is paid hourly.
	/// </summary>
	public static bool IsPaidByTheHour(IPerfWorker perf) =>
		perf.HoursWorked > 0d && (perf.IsPaidHourly || !perf.CanPieceWork || perf.PieceValuePerHour <= perf.PayRateHourly);

	public decimal CalculatePay(IPerfWorker p)
	{
		var (usesHourlyRate, pay) = ApplyMinimumFloor(p);
		return pay;
	}

	#region we need these for various types of outputs, not just Interband

	#region HourlyRates Calculations

	/// <summary>
	/// The rate per hour to compare against PieceRate for the worker.
	/// </summary>
	public decimal GetHourlyRateForPieceRateRatio(IPerfWorker worker) =>
		rateHandlingMode switch
		{
			RateHandlingModes.StraightRates => referenceHourlyRate,
			RateHandlingModes.LoadedRates =>
				worker.EmploymentBasis is "F" or "P" ?
					settings.HourlyRateBase :
					settings.LoadedPieceRatesVaryByContractor ?
						Math.Round(settings.GetCasualLoading(worker.ContractorId) * settings.HourlyRateBase, 2, MidpointRounding.AwayFromZero) :
						settings.HourlyRateCasual1,
			RateHandlingModes.LevelledRates => worker.PayRateHourly,
			_ => referenceHourlyRate
		};

	/// <summary>
	/// Constant for group-rate comparisons.
	/// </summary>
	public const decimal PieceRateFactor = 1.15m;

	/// <summary>
	/// Group the selected pay events into the different level-rates acheived.
	/// </summary>
	public IEnumerable<PieceRatePayGroup> GetPayGroups(IEnumerable<IPerfWorker> workers)
	{
		// Units per hour is pooled over every worker, including those with zero hours, so all
		// groups share one rate. For example, 1800 units over 100 hours is 18/hr, and a 24.00
		// group with a target of 27.60 gets 1.5333 per unit.
		var totalPayÜnits = workers.Sum(a => a.PayableQty);
		var totalPayHours = (decimal)workers.Sum(a => a.HoursWorked);
		var AvgUnitsPerHour = totalPayHours <= 0m ? (decimal?)null : totalPayÜnits / totalPayHours;

		// Groups are keyed on the comparison rate and sorted ascending. Workers with zero hours
		// are left out of the counts.
		var groups = workers.Where(w => w.HoursWorked > 0)
			.GroupBy(w => GetHourlyRateForPieceRateRatio(w))
			.OrderBy(g => g.Key)
			.Select(g =>
				{
					var targetAvgHourlyRate = g.Key * PieceRateFactor;

					return new PieceRatePayGroup(g.Count(), g.Key, targetAvgHourlyRate, GetPricePerUnit(targetAvgHourlyRate, AvgUnitsPerHour));
				}
			)
			.ToArray();

		return groups;

		static decimal? GetPricePerUnit(decimal targetHourlyRate, decimal? unitsPerHour) =>
			unitsPerHour > 0m ? targetHourlyRate / unitsPerHour : null;
	}

	public PieceRateCalculation CalculateRate(
		IEnumerable<IPerfWorker> workers, string payableVariantName)
	{
		// workers is enumerated several times here and again in GetPayGroups, so pass a
		// materialised collection.
		var workerCount = workers.Count();
		var totalPayUnits = workers.Sum(a => a.PayableQty);
		var totalPayHours = (decimal)workers.Sum(a => a.HoursWorked);
		var AvgUnitsPerHour = totalPayHours <= 0m ? (decimal?)null : totalPayUnits / totalPayHours;
		var payGroups = GetPayGroups(workers);

		return new(workerCount, totalPayUnits, totalPayHours, payableVariantName, [.. payGroups]);
	}

	#endregion
	#endregion

	/// <summary>
	/// Exclude Black-listed units, apply some time filter...
	/// </summary>
	public IEnumerable<IPerfWorker> ApplyPieceRateEligibilityFilter(IEnumerable<IPerfWorker> perfs) =>
		perfs.Where(a => a.CanPieceWork && !a.IsPaidHourly).ToList();

	public IEnumerable<IPerfWorker> ApplyFilter(IEnumerable<IPerfWorker> perfs) =>
		ApplyPieceRateEligibilityFilter(perfs)
		.Where(a => a.Experience >= 76).ToList();

	/// <summary>
	/// Applies the current level-1 piece-rate to workers' kg/mph and converts target Kg/hr to dollar prices in kg & kg/hr.
	/// </summary>
	/// <param name="rates">Input is absolute targets in kg/hr & min to pay</param>
	/// <returns>
	/// Absolute targets in $/kg & kg/hr after the level-1 picecrate has been applied to the mph.
	/// </returns>
	public IEnumerable<UnitRate> TransformOutputsToRates(PerfWorkerPay p, IEnumerable<UnitOutputTarget> rates) =>
		rates.Select(r =>
		{
			// A zero target prices at 0 instead of dividing by zero, and a null target stays null.
			// For example, 24.00 × 1.15 = 27.60 with a target of 12/hr gives 2.30 per unit.
			var qty_ph = r.TargetOutputPerHour switch
			{
				decimal d => d == 0 ? 0m : (p.Perf.PayRateHourly * PieceRateFactor) / (r.TargetOutputPerHour),
				_ => null
			};

			return new UnitRate(r.UnitName, 
				qty_ph,
				r.PayBy);
		});

	#region applying Piece-Rates Billing and Cost
	public void SetEventCosts(IEnumerable<PickEventPerformance> events, PerfWorkerPay p)
	{
		if (IsPaidByTheHour(p.Perf))
		{
			// Each event's hourly pay is spread over its units in proportion to Kgs. For example,
			// 2h × 25.00 = 50.00, and a 30 kg unit out of 100 kg gets 15.0000. With no kgs, the
			// pay is split evenly. An event with no units skips the loop, so there is no division
			// by zero.
			foreach (var ev in events)
			{
				var hourlyRate = ev.HoursWorked * p.Perf.PayRateHourly;
				var totalQty = ev.KgsPicked;

				foreach (var move in ev.Units)
				{
					var pay = totalQty == 0 ? hourlyRate / ev.Units.Length : hourlyRate * move.Kgs / totalQty;
					move.SetCost(Math.Round(pay,4));
				}
			} 
		}
		else
		{
			foreach (var ev in events)
			{
				foreach (var move in ev.Units)
				{
					// The name match is exact and case-sensitive. Units without a match keep
					// whatever cost they already had.
					var m = p.Perf.WorkUnits.FirstOrDefault(a => a.UnitName == move.UnitName);
					if (m != null)
					{
						move.SetCost(m.Rate * move.PayableQty);
					}
				}
			}
		}
	}

	/// <summary>
	/// After the Aggregation modifications you can set the dollar rates.
	/// </summary>
	/// <param name="rates">Dollars per Unit for individual Units</param>
	public void SetPayRates(IPerfWorker perf, IEnumerable<UnitRate> rates)
	{
		if (rates == null) { return; }

		// A zero reference rate leaves the rates unset rather than dividing by zero.
		if (referenceHourlyRate == 0) { return; }
		// For example, a worker rate of 27.00 over a reference of 24.00 gives a factor of 1.125,
		// so a rate of 1.5000 becomes 1.6875.
		var workerGroupFactor = GetHourlyRateForPieceRateRatio(perf) /  referenceHourlyRate;

		foreach (var rate in rates)
		{
			// Case-insensitive name match, and only the first matching unit is set.
			var unit1 = perf.WorkUnits.FirstOrDefault(a => a.UnitName.ToLower() == rate.UnitName.ToLower());

			if (unit1 != null)
			{
				// Rounds toward zero to 4 places, so scaling never rounds a rate up. A null rate
				// is passed through.
				unit1.SetRate(rate.Rate is decimal r ? Math.Round(r * workerGroupFactor,4,MidpointRounding.ToZero) : null, rate.PayBy);
			}
		}
	}
	#endregion


	/// <summary>
	/// When seeking group display strings.
	/// Refactored into HortAward2022, logic only required for non-casual handled rates.
	/// </summary>
	public (PieceRatePayGroupDisplay primaryPayGroup, IEnumerable<PieceRatePayGroupDisplay> payGroups) GetPayGroupDisplays(
		IEnumerable<IPerfWorker> workers)
	{
		var orderedPayGroups = GetPayGroups(workers).OrderBy(a =>
			a.HourlyRate);
		// The casual group is the one at ReferenceHourlyRate. If there is none, a placeholder with
		// zero workers and a null price stands in.
		var first = orderedPayGroups.FirstOrDefault(a => a.HourlyRate == ReferenceHourlyRate);

		if (first == null)
		{
			first = new(0, ReferenceHourlyRate, ReferenceHourlyRate * PieceRateFactor, null);
		}
		var noStaff = new System.Collections.ObjectModel.ObservableCollection<PieceRatePayGroupDisplay>();

		foreach (var g in orderedPayGroups)
		{
			if (g.HourlyRate != first.HourlyRate)
			{
				// If PermanentLevel1 equals ReferenceHourlyRate, that group is shown as Casual,
				// never as Permanent.
				var rateName = g.HourlyRate == PermanentLevel1 ? "Permanent" :
					g.HourlyRate.ToString("0.00");
				noStaff.Add(new(g.WorkerCount, rateName, g.HourlyRate, g.TargetAvgHourlyRate, g.PricePerUnit));
			}
		}

		return (new(first.WorkerCount, "Casual", first.HourlyRate, first.TargetAvgHourlyRate, first.PricePerUnit), noStaff);
	}
}
