/*
 * Defines where a labour cost figure came from and the warning codes a fact can carry.
 */
namespace Yummy.Payroll.LabourCosts;

public enum LabourCostSourceStage
{
    LivePayableEstimate = 1,
    CommittedPayroll = 2
}

public enum LabourCostFactWarningCode
{
    MissingWorkDate = 1,
    MissingLiveSessionLineage = 2,
    MissingCommittedItemLineage = 3
}
