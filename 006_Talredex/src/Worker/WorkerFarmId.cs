/*
 * Plain mutable holder for a farm code, a short code and an employee id string.
 */
namespace Talredex.Worker
{
    public class WorkerFarmId
    {
        public string FarmCode { get; set; }
        public string FarmShortCode { get; set; }
        public string EmployeeId { get; set; }
    }
}
