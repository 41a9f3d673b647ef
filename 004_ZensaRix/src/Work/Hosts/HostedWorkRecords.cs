/*
 * Immutable records for one employer choice and one host choice, compared by value.
 */
namespace ZensaRix.Work.Hosts;

public record HostedWorkEmployerOption(int EmployerId, string ShortCode, string Name, string HomeDb);

public record HostedWorkHostOption(string OrgCode, string DisplayName);
