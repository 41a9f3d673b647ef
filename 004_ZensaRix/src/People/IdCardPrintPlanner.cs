/*
 * Decides from caller-set flags alone whether an ID card may be printed and with which encoding.
 * Plan walks the flags in a fixed order and returns an allowed or blocked plan with a message.
 * CreateItem turns an allowed plan into a print item, and ToWpfStyle picks the card template for a
 * layout and encoding.
 */
using Yummy.Employees;

namespace ZensaRix.People;

/// <summary>
/// Flags supplied by the caller for planning an ID card print.
/// This class performs no hardware access, database access, or printing.
/// </summary>
public sealed class IdCardPrintPlanningContext
{
    public bool HasEmployeeId { get; set; }
    public bool HasWorkerId { get; set; }
    public bool ContractorHasEmployerId { get; set; }
    public bool IsEmployerHomeDb { get; set; }
    /// <summary>
    /// Both of these default to true, so a context that leaves them unset does not block on host
    /// placements and does permit the temporary local card.
    /// </summary>
    public bool HostPlacementsComplete { get; set; } = true;
    public bool AllowTemporaryLocalEmployeeIdForNonHomeEmployer { get; set; } = true;
}

public sealed class IdCardPrintPlan
{
    private IdCardPrintPlan(
        IdCardPrintReadiness readiness,
        IdCardEncoding? encoding,
        string message)
    {
        Readiness = readiness;
        Encoding = encoding;
        Message = message;
    }

    public IdCardPrintReadiness Readiness { get; }
    public IdCardEncoding? Encoding { get; }
    public string Message { get; }
    public bool IsAllowed => Readiness == IdCardPrintReadiness.Allowed;

    public static IdCardPrintPlan Allowed(IdCardEncoding encoding, string? message = null) =>
        new(IdCardPrintReadiness.Allowed, encoding, message);

    public static IdCardPrintPlan Blocked(string message) =>
        new(IdCardPrintReadiness.Blocked, null, message);
}

public static class IdCardPrintPlanner
{
    /// <summary>
    /// The first matching rule wins, so the order matters: when ContractorHasEmployerId is false
    /// the result is an Employee ID card even if the worker flags are set. Example: a context with
    /// an employer id, no worker id, not the employer's home database and temporary cards allowed
    /// falls through to the temporary Employee ID card.
    /// </summary>
    public static IdCardPrintPlan Plan(IdCardPrintPlanningContext context)
    {
        if (context == null) return IdCardPrintPlan.Blocked("No ID-card print context was supplied.");
        if (!context.HasEmployeeId) return IdCardPrintPlan.Blocked("Create the local employee before printing an ID card.");
        if (!context.ContractorHasEmployerId)
            return IdCardPrintPlan.Allowed(IdCardEncoding.EmployeeId, "Print a local Employee ID card.");
        if (context.HasWorkerId && !context.HostPlacementsComplete)
            return IdCardPrintPlan.Blocked("Finish selected host placements before printing the Universal ID card.");
        if (context.HasWorkerId)
            return IdCardPrintPlan.Allowed(IdCardEncoding.WorkerId, "Print a Universal ID card.");
        if (context.IsEmployerHomeDb)
            return IdCardPrintPlan.Blocked("Create or link the Worker before printing a Universal ID card.");
        if (context.AllowTemporaryLocalEmployeeIdForNonHomeEmployer)
            return IdCardPrintPlan.Allowed(IdCardEncoding.EmployeeId,
                "Temporary local Employee ID card allowed because no Worker is linked on this non-HomeDb farm.");

        return IdCardPrintPlan.Blocked("Create or link the Worker before printing this employer employee's ID card.");
    }

    public static IdCardPrintItem? CreateItem(EmployeeCardVM employee, IdCardPrintPlan plan)
    {
        // Returns null for a missing employee, a missing or blocked plan, or an allowed plan
        // without an encoding, so callers must check the result before adding it to a job.
        if (employee == null || plan?.IsAllowed != true || plan.Encoding == null) return null;
        return new IdCardPrintItem(employee, plan.Encoding.Value);
    }

    /// <summary>
    /// Foldable A4 always maps to the square fold. The card layout and any other layout give the
    /// passport style for worker encoding and the portrait style otherwise.
    /// </summary>
    public static IdCardStyle ToWpfStyle(IdCardLayout layout, IdCardEncoding encoding) => layout switch
    {
        IdCardLayout.CardCr80 => encoding == IdCardEncoding.WorkerId
            ? IdCardStyle.HardPassport
            : IdCardStyle.HardPortrait,
        IdCardLayout.FoldableA4 => IdCardStyle.SquareFold,
        _ => encoding == IdCardEncoding.WorkerId
            ? IdCardStyle.HardPassport
            : IdCardStyle.HardPortrait,
    };
}
