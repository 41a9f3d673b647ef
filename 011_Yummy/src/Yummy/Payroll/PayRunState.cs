/*
 * Defines pay run states numbered 0 to 4, with Unknown set apart at -1.
 */
namespace Yummy.Payroll;

public enum PayRunState
{
    NotApplicable = 0,
    Uninitialised = 1,
    Initialised = 2,
    Finalised = 3,
    Paid = 4,
    Unknown = -1
}
