/*
 * Maps account names to fixed account numbers, grouped by leading digit: 1xxx for GST, labour hire
 * and expenses, then 2xxx liabilities, 3xxx sales, 4xxx income and 5xxx taxes.
 */
namespace Yummy.Payroll;

public enum ChartOfAccounts
{
    // <---------------------- Top level
    Gst = 1010,
    LabourHireCommission = 1051,
    LabourHireWorkcover = 1052,
    LabourHirePayrollTax = 1053,
    
    Expenses = 1100,
    Fertiliser = 1120,
    Pesticide = 1140,
    Insecticide = 1141,
    Fungicide = 1142,
    
    Liabilities = 2000,
    Loans = 2500,
    
    Sales = 3000,
    
    Income = 4000,
    
    CompanyTax = 5000,
    IncomeTax = 5001,
    PayrollTax = 5002
}
