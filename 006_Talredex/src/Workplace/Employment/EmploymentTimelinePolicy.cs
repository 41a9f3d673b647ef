namespace Talredex.Workplace.Employment;

/// <summary>
/// Values are consecutive from one after None, unlike the repair kind enum, which orders the same
/// repairs differently.
/// </summary>
public enum LocalEmploymentRepairAction
{
	None = 0,
	MaterializeLegacyEmployment = 1,
	InitializePayAnchor = 2,
	RepairInitialPayAnchor = 3,
	ExpandEmploymentToRecordedWork = 4,
	ExtendEmploymentToRecordedWork = 5,
	RemoveRedundantPayTransition = 6,
	// Names callers use for the values above, and values they need beside them.
	CreateMissingEmployment = MaterializeLegacyEmployment,
	CorrectFutureEmploymentStart = 7,
	CorrectFutureEmploymentTermination = 8,
	CorrectFuturePayTransition = 9,
}

/// <summary>
/// Any is zero, so a default value imposes no existence check.
/// </summary>
public enum PayTransitionWriteExpectation
{
	Any = 0,
	MustNotExist = 1,
	MustExist = 2,
}
