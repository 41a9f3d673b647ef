
/*
 * Holds worker details. The two login fields can be set after construction; the other properties
 * are init-only.
 */
namespace Talredex.Worker;

public record WorkerInfo(long WorkerId, string FirstName, string LastName, DateTime DateOfBirth, string WorkerEmail, string LoginUsername, string LoginEmail)
{
    public string LoginUsername { get; set; } = LoginUsername;

    public string LoginEmail { get; set; } = LoginEmail;
}
