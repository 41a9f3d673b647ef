using System.Globalization;
using NorraRel.Farm.Contracts;
using Talredex.Workplace;
using Yummy.Logging;

namespace ZensaRix.Blazor;

/// <summary>
/// Saves the People group fixes (TFN, email, date of birth, super member number) as one
/// payroll profile command through the loaded farm's commander.
/// </summary>
public sealed class FmsPeopleGroupFieldWriter(FmsBlazorHostState hostState, ILoggerFacade logger) : IPeopleGroupFieldWriter
{
    public bool CanWrite => hostState.Runtime.Commander is not null;

    /// <summary>
    /// One result per write, in input order. A field this writer does not know, or a date that
    /// does not parse, fails on its own without being sent.
    /// </summary>
    public async Task<IReadOnlyList<PeopleGroupWriteResult>> WriteAsync(IReadOnlyList<PeopleGroupFieldWrite> writes, CancellationToken cancellationToken = default)
    {
        var commander = hostState.Runtime.Commander;
        if (commander is null)
            return writes.Select(write => new PeopleGroupWriteResult(write.EmployeeId, false, "No farm is loaded.")).ToList();

        var updates = writes.Select(ToUpdate).ToArray();
        var sendable = updates.Where(update => update is not null).Select(update => update!).ToArray();
        if (sendable.Length == 0)
            return writes.Select(write => new PeopleGroupWriteResult(write.EmployeeId, false, $"The field '{write.Field}' cannot be saved here.")).ToList();

        try
        {
            var result = await commander.Post(new SetPayrollProfileFieldsCommand(Guid.NewGuid(), sendable));
            var outcome = result.Success ? result.GetPayloadAs<SetPayrollProfileFieldsOutcome>() : null;
            return writes.Select((write, index) =>
            {
                if (updates[index] is null)
                    return new PeopleGroupWriteResult(write.EmployeeId, false, $"The field '{write.Field}' cannot be saved here.");
                if (!result.Success)
                    return new PeopleGroupWriteResult(write.EmployeeId, false, result.Message);
                // The server reports a row per employee; without one, the command's success stands.
                var row = outcome?.Rows?.FirstOrDefault(item => item.EmployeeId == write.EmployeeId);
                return row is null
                    ? new PeopleGroupWriteResult(write.EmployeeId, true)
                    : new PeopleGroupWriteResult(write.EmployeeId, row.Success, row.Error);
            }).ToList();
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return writes.Select(write => new PeopleGroupWriteResult(write.EmployeeId, false, "The change could not reach the server.")).ToList();
        }
    }

    /// <summary>
    /// The field names are the ones the group views write; dates come from a date input as
    /// yyyy-MM-dd.
    /// </summary>
    private static PayrollProfileFieldUpdate? ToUpdate(PeopleGroupFieldWrite write) => write.Field switch
    {
        "tfn" => new PayrollProfileFieldUpdate(write.EmployeeId, Tfn: write.Value),
        "email" => new PayrollProfileFieldUpdate(write.EmployeeId, Email: write.Value),
        "superMemberNumber" => new PayrollProfileFieldUpdate(write.EmployeeId, SuperMemberNumber: write.Value),
        "dateOfBirth" when DateTime.TryParse(write.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
            => new PayrollProfileFieldUpdate(write.EmployeeId, DateOfBirth: date.Date),
        _ => null
    };
}
