/*
 * Holds one worker's link to an employer, with audit fields and the related workplace links. The
 * DTO carries the same scalar fields with public setters but has no workplace list. ToReal
 * combines the DTO's fields with a workplace list supplied separately to build the record. The
 * record's setters are private, so its values are fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace Talredex.Worker
{
    public class WorkerEmploymentRecord
    {
        public WorkerEmploymentRecord(
            long id,
            long workerId,
            int employerId,
            string employerName,
            string employerShortCode,
            string? homeDb,
            DateTimeOffset created,
            string creator,
            DateTimeOffset? modified,
            string modifier,
            IEnumerable<OrgWorkerLink> workplaces
            )
        {
            this.Id = id;
            this.WorkerId = workerId;
            this.EmployerId = employerId;
            this.EmployerName = employerName;
            this.EmployerShortCode = employerShortCode;
            this.HomeDb = homeDb;
            this.Created = created;
            this.Creator = creator;
            this.Modified = modified;
            this.Modifier = modifier;
            // A null workplace list becomes an empty list, so Workplaces is never null and callers
            // can enumerate it without a null check.
            this.Workplaces = workplaces ?? new List<OrgWorkerLink>();
        }

        public long Id { get; private set; }
        public long WorkerId { get; private set; }
        public int EmployerId { get; private set; }
        public string EmployerName { get; private set; }
        public string EmployerShortCode { get; private set; }
        /// <summary>
        /// HomeDb is the only nullable string, and the other strings are stored as given without
        /// any check.
        /// </summary>
        public string? HomeDb { get; private set; }
        public DateTimeOffset Created { get; private set; }
        public string Creator { get; private set; }
        public DateTimeOffset? Modified { get; private set; }
        public string Modifier { get; private set; }
        public IEnumerable<OrgWorkerLink> Workplaces { get; private set; }
    }

    public class WorkerEmploymentRecordDto
    {
        public long Id { get; set; }

        public long WorkerId { get; set; }

        public int EmployerId { get; set; }

        public string EmployerName { get; set; }

        public string EmployerShortCode { get; set; }

        public string? HomeDb { get; set; }

        public DateTimeOffset Created { get; set; }

        public string Creator { get; set; }

        public DateTimeOffset? Modified { get; set; }

        public string Modifier { get; set; }

        /// <summary>
        /// Workplaces must be passed in because the DTO has no list of its own, and passing null
        /// yields an empty collection through the constructor.
        /// </summary>
        public WorkerEmploymentRecord ToReal(IEnumerable<OrgWorkerLink> workPlaces) => new WorkerEmploymentRecord(
            Id,
            WorkerId,
            EmployerId,
            EmployerName,
            EmployerShortCode,
            HomeDb,
            Created,
            Creator,
            Modified,
            Modifier,
            workPlaces);

    }
}
