/*
 * Declares one payee within an STP pay event: identity, email, optional date of birth and TFN,
 * plus gross, tax and a tax type description.
 */
namespace Yummy.Payroll.Stp;

public interface IStpPayeeEvent
{
    string PayeePayrollID { get; }
    
    string PayeeFamilyName { get; }
    
    string PayeeFirstName { get; }
    
    string PayeeEmail { get; }
    
    DateTime? PayeeDateOfBirth { get; }
    
    string PayeeTFN { get; }

    decimal GetGrossPay();
    
    decimal GetTax();

    string GetTaxTypeDescription();
}
