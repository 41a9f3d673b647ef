/*
 * Immutable record carrying the inputs for starting an employment; its two trailing parameters are
 * optional and default to null and false.
 */
using System;

namespace Talredex.Workplace.Employment;

public sealed record BeginEmploymentRequest(
    int EmployeeId,
    int ContractorId,
    int? ExpectedEmployerId,
    DateTime StartDate,
    EmploymentPaySetup InitialPaySetup,
    DateTimeOffset ModifiedAt,
    string Modifier,
    int? ExpectedSourceContractorId = null,
    bool InferInitialPaySetup = false);
