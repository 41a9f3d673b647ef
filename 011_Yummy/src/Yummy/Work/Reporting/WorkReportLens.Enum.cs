/*
 * Report lenses; Inventory and Financial follow on as 6 and 7.
 */
namespace Yummy.Work.Reporting;

public enum WorkReportLens
{
  ProductionDetail = 1,
  Performance = 2,
  PayableEstimate = 3,
  ContractorInvoice = 4,
  PayrollCompatibility = 5,
  Inventory,
  Financial
}
