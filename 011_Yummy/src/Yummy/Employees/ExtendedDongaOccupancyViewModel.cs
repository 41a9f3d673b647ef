/*
 * Bindable view state for one employee's occupancy of one donga, built by combining an employee
 * summary, an occupancy record and the donga itself. Each property setter stores its value and
 * calls OnPropertyChanged with its own name on every assignment, even when the value is unchanged.
 * The constructor assigns through these setters, so building an instance raises one notification
 * per property it sets.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Yummy.Types;

namespace Yummy.Employees;

public class ExtendedDongaOccupancyViewModel : BindableBase
{
	private int dongaId;
	private string dongaNumber;
	private string displayName;

	public int DongaId
	{
		get => dongaId;
		set
		{
			dongaId = value;
			OnPropertyChanged(nameof(DongaId));
		}
	}

	public string DongaNumber
	{
		get => dongaNumber;
		set
		{
			dongaNumber = value;
			OnPropertyChanged(nameof(DongaNumber));
		}
	}
	public string DisplayName
	{
		get => displayName;
		set
		{
			displayName = value;
			OnPropertyChanged(nameof(DisplayName));
		}
	}

	private int employeeId;
	private DateTime assignedAt;
	private DateTime? keyIssuedOn;
	private DateTime? keyReturnedOn;
	private DateTime? unassignedAt;
	private bool rentalAgreementSigned;
	private decimal bondRentToCollect;
	private decimal weeklyRent;
	/// <summary>
	/// Nullable unlike the other money fields; it is null only when the constructor is given null
	/// for rent.
	/// </summary>
	private decimal? rentOwed;

	public int EmployeeId
	{
		get => employeeId;
		set { employeeId = value; OnPropertyChanged(nameof(EmployeeId)); }
	}

	public DateTime AssignedAt
	{
		get => assignedAt;
		set { assignedAt = value; OnPropertyChanged(nameof(AssignedAt)); }
	}

	public DateTime? KeyIssuedOn
	{
		get => keyIssuedOn;
		set { keyIssuedOn = value; OnPropertyChanged(nameof(KeyIssuedOn)); }
	}

	public DateTime? KeyReturnedOn
	{
		get => keyReturnedOn;
		set { keyReturnedOn = value; OnPropertyChanged(nameof(KeyReturnedOn)); }
	}

	public DateTime? UnassignedAt
	{
		get => unassignedAt;
		set { unassignedAt = value; OnPropertyChanged(nameof(UnassignedAt)); }
	}

	public bool RentalAgreementSigned
	{
		get => rentalAgreementSigned;
		set { rentalAgreementSigned = value; OnPropertyChanged(nameof(RentalAgreementSigned)); }
	}

	public decimal BondRentToCollect
	{
		get => bondRentToCollect;
		set { bondRentToCollect = value; OnPropertyChanged(nameof(BondRentToCollect)); }
	}

	public decimal WeeklyRent
	{
		get => weeklyRent;
		set { weeklyRent = value; OnPropertyChanged(nameof(WeeklyRent)); }
	}

	public decimal? RentOwed
	{
		get => rentOwed;
		set { rentOwed = value; OnPropertyChanged(nameof(RentOwed)); }
	}

	/// <summary>
	/// Pure view state: the constructor never sets it, so it starts false.
	/// </summary>
	bool isSelected;
	public bool IsSelected
	{
		get => isSelected;
		set { isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
	}

	/// <summary>
	/// Because rent defaults to 0m, callers that omit it get RentOwed = 0 rather than null.
	/// </summary>
	public ExtendedDongaOccupancyViewModel(EmployeeSummary employee, DongaOccupancyRecord occupancy, Donga donga, decimal? rent = 0m)
	{
		// The id is taken from the occupancy record, while the number comes from the donga
		// argument.
		DongaId = occupancy.DongaId;
		DongaNumber = donga.DongaNumber;
		DisplayName = employee.DisplayName;
		EmployeeId = employee.EmployeeId;
		AssignedAt = occupancy.AssignedAt;
		KeyIssuedOn = occupancy.KeyIssuedOn;
		KeyReturnedOn = occupancy.KeyReturnedOn;
		UnassignedAt = occupancy.UnassignedAt;
		RentalAgreementSigned = occupancy.RentalAgreementSigned;
		BondRentToCollect = occupancy.BondRentToCollect;
		RentOwed = rent;
		WeeklyRent = occupancy.WeeklyRent;
	}
}
