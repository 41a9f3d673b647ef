using ProtoBuf;

namespace Yummy.Payroll;

/// <summary>
/// Payroll year to date cumulative totals for a payee that make up income streams, grouped by tax type.
/// </summary>
[ProtoContract]
public class PayeeIncomeStreamYtd : IPayCosts
{
	// ReSharper disable once UnusedMember.Local
	private PayeeIncomeStreamYtd() => ItemsYtd = new List<PayeeItemTotal>();

	public PayeeIncomeStreamYtd(string taxType,
		DateTime paymentStartDate,
		DateTime paymentEndDate,
		IEnumerable<PayeeItemTotal> itemsYtd)
	{
		TaxType = taxType;
		PaymentStartDate = paymentStartDate;
		PaymentEndDate = paymentEndDate;
		// A null item list is stored as empty, so GetCosts enumerates nothing rather than failing.
		ItemsYtd = itemsYtd ?? [];
	}

	/// <summary>
	/// The tax type of this income stream.
	/// </summary>
	[ProtoMember(1)]
	public string TaxType { get; private set; }

	/// <summary>
	/// The pay run start date that this record pertains to.
	/// </summary>
	[ProtoMember(2)]
	public DateTime PaymentStartDate { get; private set; }

	/// <summary>
	/// The pay run end date that this record pertains to.
	/// </summary>
	[ProtoMember(3)]
	public DateTime PaymentEndDate { get; private set; }

	/// <summary>
	/// The year to date cumulative payments totals for the corresponding tax type.
	/// </summary>
	[ProtoMember(4)]
	public IEnumerable<PayeeItemTotal> ItemsYtd { get; init; }

	/// <summary>
	/// A tax type group used to group payslip totals within STP payment and YTD elements.
	/// </summary>
	[ProtoIgnore]
	public string StpTaxTypeGroup => GetStpTaxTypeGroup(TaxType);

	/// <summary>
	/// A tax type group used to group payslip totals within STP payment and YTD elements.
	/// </summary>
	public static string GetStpTaxTypeGroup(string taxType)
	{
		// Exact, case-sensitive match; any other value, including null, falls into the res group.
		return taxType switch
		{
			"whm" => "whm",
			"swp" => "swp",
			_ => "res"
		};
	}

	/// <summary>
	/// Groups given payslip records by tax type and build YTD payment summaries.
	/// </summary>
	public static IReadOnlyList<PayeeIncomeStreamYtd> FromItemRecords(IEnumerable<PayeeIncomeStreamItemRecord> records)
	{
		// Records are grouped by the tax type string alone, so payslip and payee ids are ignored.
		// Each record becomes its own item, with no summing per item type. Ordinal ordering keeps
		// the output order independent of culture. Each stream spans from its earliest start date
		// to its latest end date.
		PayeeIncomeStreamYtd[] grouped = records
			.GroupBy(a => a.TaxType)
			.OrderBy(a => a.Key, StringComparer.Ordinal) // for guaranteed consistency
			.Select(a => new PayeeIncomeStreamYtd(a.Key,
				a.Min(b => b.PaymentStartDate),
				a.Max(b => b.PaymentEndDate),
				a.Select(b => new PayeeItemTotal(b.PayslipItemTypeId, b.Quantity, b.Amount, b.HoursWorked))))
			.ToArray();

		return grouped;
	}

	/// <inheritdoc cref="IPayCosts.GetCosts" />
	IEnumerable<ICost> IPayCosts.GetCosts()
	{
		return ItemsYtd.Cast<ICost>();
	}
}

/// <summary>
/// Contains payment total details and relevant tax type to identify what income stream it contributes to.
/// </summary>
public record PayeeIncomeStreamItemRecord(int PayslipId,
	int EmployeeId,
	int ContractorId,
	string TaxType,
	DateTime PaymentStartDate,
	DateTime PaymentEndDate,
	int PayslipItemTypeId,
	decimal? Quantity,
	decimal Amount,
	decimal? HoursWorked);
