/*
 * Resolves a scanned or typed identifier to an EmployeeSummary. The identifier can be an employee
 * id, a worker id or its Base62 worker code, or a tag number read against the current location. It
 * keeps two lookups built from one employee list, one keyed by employee id and one by worker id,
 * plus the tag-number model and the location id. The Update methods replace these under a shared
 * AsyncLock, and the employee and worker lookups take the same lock, so such a lookup sees either
 * the old maps or the new ones. Misses and unparsable input give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Yummy.Hardware;
using Yummy.Work;

namespace Yummy.Employees
{
    public class WorkerIdentificator
    {
        /// <summary>
        /// Serializes map rebuilds and setting changes against the employee and worker lookups.
        /// </summary>
        readonly AsyncLock guard = new();

        private int currentLocationId;

        private Dictionary<int, EmployeeSummary> employeesMap;

        private TagNumberDomainModel tagNumberDomain;

        //// multiple contracts per employee will result in multiple worker ids...
        private Dictionary<long, IEnumerable<EmployeeSummary>> workerIdsMap;

        public WorkerIdentificator(
            int currentLocationId,
            IEnumerable<EmployeeSummary> employees,
            TagNumberDomainModel tagNumberDomain)
        {
            this.currentLocationId = currentLocationId;
            this.RebuildEmployeeMaps(employees);
            this.tagNumberDomain = tagNumberDomain;
        }

        // Rebuild these lookups to be thread safe.
        void RebuildEmployeeMaps(IEnumerable<EmployeeSummary> employees)
        {
            // Throws if two summaries share an EmployeeId, because ToDictionary rejects duplicate
            // keys.
            this.employeesMap = employees.ToDictionary(a => a.EmployeeId);

            // Summaries without a WorkerId are left out, and the rest are grouped so one worker id
            // lists every summary that carries it.
            this.workerIdsMap = employees
                .Where(a => a.WorkerId != null)
                .GroupBy(a => a.WorkerId.Value)
                .ToDictionary(a => a.Key, a => a.AsEnumerable());
        }

        public async void UpdateEmployeeList(IEnumerable<EmployeeSummary> employees)
        {
            using (await this.guard.LockAsync())
            {
                this.RebuildEmployeeMaps(employees);
            }
        }

        public async void UpdateTagNumbersList(TagNumberDomainModel tagNumberDomain)
        {
            using (await this.guard.LockAsync())
            {
                this.tagNumberDomain = tagNumberDomain;
            }
        }

        public async void UpdateCurrentLocation(int currentLocationId)
        {
            using (await this.guard.LockAsync())
            {
                this.currentLocationId = currentLocationId;
            }
        }

        public async Task<EmployeeSummary> FindByEmployeeId(int employeeId)
        {
            using (await this.guard.LockAsync())
            {
                EmployeeSummary employee;
                return this.employeesMap.TryGetValue(employeeId, out employee) ? employee : null;
            }
        }

        public async Task<EmployeeSummary> FindByWorkerId(long workerId)
        {
            using (await this.guard.LockAsync())
            {
                IEnumerable<EmployeeSummary> employees;
                // Active summaries sort first, then the highest EmployeeId: if records 5 (active)
                // and 9 (inactive) share a worker id, 5 wins; if both are active, 9 wins.
                return this.workerIdsMap.TryGetValue(workerId, out employees) ?
                    employees
                        .OrderByDescending(a => a.IsActive)
                        .ThenByDescending(a => a.EmployeeId)
                        .First()
                  : null;
            }
        }

        //// Prefer active employees for same Worker Id/Employee Id.
        public async Task<EmployeeSummary> FindByWorkerIdAndEmployeeId(long workerId, int employeeId)
        {
            using (await this.guard.LockAsync())
            {
                EmployeeSummary employee;
                // Fast path: a direct hit is returned only if it is active and carries the same
                // worker id.
                if (this.employeesMap.TryGetValue(employeeId, out employee))
                {
                    if (employee.WorkerId != null && employee.WorkerId.Value == workerId && employee.IsActive)
                    {
                        return employee;
                    }
                }
            }

            // Runs after the lock is released because these lookups take the same non-reentrant
            // AsyncLock. A worker id match wins over an employee id match, even when it is
            // inactive.
            var byWorkId = await this.FindByWorkerId(workerId);

            return byWorkId ?? await this.FindByEmployeeId(employeeId);
        }

        public async Task<EmployeeSummary> FindByTagNumber(int tagNumber)
        {
            // The tag model resolves the tag within the current location, and a null result means
            // no employee holds that tag there.
            var employeeId = this.tagNumberDomain.GetEmployeeId(tagNumber, this.currentLocationId);

            if (employeeId != null)
            {
                return await this.FindByEmployeeId(employeeId.Value);
            }

            return null;
        }

        public async Task<EmployeeSummary> ParseEmployeeFromManualInput(
            string input,
            EmployeeManualEntryValidationType validationType)
        {
            // Each type parses the text its own way; an unlisted type returns null without
            // parsing.
            return validationType switch
            {
                EmployeeManualEntryValidationType.EmployeeId => await this.ManualFindByEmployeeId(input),
                EmployeeManualEntryValidationType.WorkerCode => await this.ManualFindByWorkerCode(input),
                EmployeeManualEntryValidationType.TagNumber => await this.ManualFindByTagNumber(input),
                _ => null
            };
        }

        async Task<EmployeeSummary> ManualFindByEmployeeId(string input)
        {
            return int.TryParse(input, out var employeeId) ? await this.FindByEmployeeId(employeeId) : null;
        }

        async Task<EmployeeSummary> ManualFindByWorkerCode(string input)
        {
            // The worker code is parsed as Base62 into a worker id, and text that fails to parse
            // returns null.
            return Base62.Int64TryParseBase62(input, out var workerId) ? await this.FindByWorkerId(workerId) : null;
        }

        async Task<EmployeeSummary> ManualFindByTagNumber(string input)
        {
            // The parsed integer is a tag number, not an employee id, and it goes to the tag
            // lookup.
            return int.TryParse(input, out var employeeId) ? await this.FindByTagNumber(employeeId) : null;
        }
    }
}
