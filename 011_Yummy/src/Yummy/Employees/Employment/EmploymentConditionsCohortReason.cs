/*
 * A flags enum, so reasons combine bitwise: Worked|Created gives 9, and None (0) means no reason
 * is set.
 */
using System;
using Yummy.Types.Attributes;

namespace Yummy.Employees.Employment;

[Flags]
public enum EmploymentConditionsCohortReason
{
	
[Display("None")]
	None=0,
[Display("Worked")]
	Worked = 1,
[Display("Started")]
	Started = 2,
[Display("Returned")]
	Returned = 4,
[Display("Created")]
	Created = 8
}
