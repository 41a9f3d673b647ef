namespace NorraRel.Farm.Contracts;

public enum EmploymentCohortAction
{
    Conditions,
    Terminate
}
