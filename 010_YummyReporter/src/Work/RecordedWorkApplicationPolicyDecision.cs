/*
 * Lists policy outcomes numbered from 1, so the default value 0 matches no named member.
 */
namespace Yummy.Reporter.Work;

public enum RecordedWorkApplicationPolicyDecision
{
    Allowed = 1,
    Unauthenticated = 2,
    OrganisationDenied = 3,
    PermissionDenied = 4
}
