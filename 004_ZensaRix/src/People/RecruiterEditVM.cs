using Yummy.Client.Employees;

namespace ZensaRix.People;

/// <summary>
/// Editor for a recruiter. A recruiter is a contractor record marked as recruiter, so it is
/// edited, saved and archived as one; it has no payday super setup.
/// </summary>
public class RecruiterEditVM : ContractorEditVM
{
    public RecruiterEditVM(BSBValidationQuery query)
        : base(query)
    {
    }
}
