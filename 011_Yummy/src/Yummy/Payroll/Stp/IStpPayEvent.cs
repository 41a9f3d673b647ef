/*
 * Declares an STP pay event: employer identity, transaction id, replacement and update flags,
 * employer period W1 and W2, and timestamps. Its methods give gross, tax, period bounds, the EOFY
 * final check and the payees. DeclarationAcceptedBy is the one settable property, and
 * CorrectEvents takes the employer and returns an int.
 */
namespace Yummy.Payroll.Stp;

public interface IStpPayEvent
{
    string ProductID { get; }

    string BMSID { get; }
    
    string OrgABN { get; }
    
    string OrgName { get; }
    
    string BranchID { get; }
    
    string PayrollTrxID { get; }
    
    bool IsFullFileReplacement { get; }
    
    bool IsUpdate { get; }
    
    decimal EmployerPeriodW1 { get; }
    
    decimal EmployerPeriodW2 { get; }
    
    string DeclarationAcceptedBy { get; set; }
    
    DateTime RunDateTimeStamp { get; }
    
    DateTime PayUpdateDate { get; }

    decimal GetGrossPay();
    
    decimal GetTax();

    bool IsEOFYFinal();

    DateTime GetPeriodStart();
    
    DateTime GetPeriodEnd();
    
    int CorrectEvents(Yummy.Contractors.Contractor employer);

    IEnumerable<IStpPayeeEvent> GetPayees();
}
