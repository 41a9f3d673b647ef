/*
 * Numbers payslip item types in bands bounded by marker members. The markers are MaxGross at 99,
 * the deductible non-OTE allowance range from 141 to 156, AllowanceMax at 199, the user deduction
 * range from 230 to 279, and MaxPayId at 999. Each marker shares its number with a real item or is
 * itself a limit, so an inclusive bound check includes the item at that value.
 */
namespace Yummy.Payroll;

public enum PayslipItemTypes
{
    HourlyWage = 1,
    PieceRateWage = 2,
    PieceRateMinFloor = 3,
    Salary = 5,
    ToilAccrued = 6,
    FlexTime = 7,
    Bonus = 8,
    PublicHoliday = 11,
    AfternoonShift = 12,
    NightShift = 13,
    OtherWage = 20,
    /// <summary>
    /// This marker shares 20 with OtherWage. ToString of 20 may give either name, and a switch
    /// cannot hold both.
    /// </summary>
    MaxSTPGross = 20,
    AnnualLeave = 21,
    PersonalLeave = 22,
    ToilOte = 23,
    AnnualLeaveCashout = 31,
    PersonalLeaveCashout = 32,
    UnpaidLeave = 38,
    AllowanceLeadingHand = 41,
    AllowanceWetWeather = 42,
    AllowanceFirstAid = 43,
    MinimumNonOTE = 81,
    NonSuperPayment = 81,
    UnqualifiedSuperEarnings = 82,
    AnnualLeaveUnused = 88,
    PersonalLeaveUnused = 89,
    OvertimeWage = 92,
    ToilOvertimeCashout = 93,
    OvertimeSuperable = 94,
    PaidLeaveWorkerComp = 95,
    PaidLeaveParental = 96,
    PaidLeaveAncillary = 97,
    AnnualLeaveLoading = 98,
    MaxGross = 99,
    Tax = 100,
    SuperOld = 101,
    ChildSupportOld = 102,
    LoanOld = 103,
    SuperGuarantee = 120,
    SuperSalarySacrifice = 121,
    SuperEmployerContribution = 122,
    /// <summary>
    /// This Min shares 141 with AllowanceCar, and the matching Max shares 156 with
    /// AllowanceOtherPrivateVehicle. An inclusive check from Min to Max therefore covers 141 to
    /// 156, for example AllowanceLaundry at 142.
    /// </summary>
    AllowanceDeductableNonOTEMin = 141,
    AllowanceCar = 141,
    AllowanceLaundry = 142,
    AllowanceMeals = 143,
    AllowanceTools = 144,
    AllowanceQualification = 145,
    AllowanceAwardTransport = 146,
    AllowanceTravel = 147,
    AllowanceOtherGeneral = 151,
    AllowanceOtherHomeOffice = 152,
    AllowanceOtherNonDeductible = 153,
    AllowanceOtherTransport = 154,
    AllowanceOtherUniform = 155,
    AllowanceOtherPrivateVehicle = 156,
    AllowanceDeductableNonOTEMax = 156,
    AllowanceMax = 199,
    Bond = 200,
    Rent = 202,
    KeyDeposit = 210,
    GearDeposit = 212,
    Deduction = 220,
    DeductionOld = 240,
    DeductionUserMin = 230,
    DeductionUserMax = 279,
    ChildSupportDeduction = 280,
    ChildSupportGarnishee = 281,
    Misc = 299,
    ExpenseReimbursement = 300,
    MaxPayId = 999
}
