/*
 * Holds two read-only records of a worker tag being assigned, by employee and sequence number,
 * within a WorkerTagDomain at a given time. The slim form keeps only those core values. The full
 * form adds the user and station that made the assignment, an optional location and a creation
 * timestamp, and can format itself as one line.
 */
using System;

namespace Yummy.Work;

public class WorkerTagHistorySlim
{
    public WorkerTagHistorySlim(
        long? id,
        int employeeId,
        int sequenceNumber,
        WorkerTagDomain thing,
        DateTimeOffset timeAssigned)
    {
        Id = id;
        EmployeeId = employeeId;
        SequenceNumber = sequenceNumber;
        Thing = thing;
        TimeAssigned = timeAssigned;
    }

    public long? Id { get; private set; }

    public int EmployeeId { get; private set; }

    public int SequenceNumber { get; private set; }

    public WorkerTagDomain Thing { get; private set; }

    public DateTimeOffset TimeAssigned { get; private set; }
}

public class WorkerTagHistory
{
    public WorkerTagHistory(
        long? id,
        int employeeId,
        int sequenceNumber,
        string username,
        string stationName,
        WorkerTagDomain thing,
        int? locationId,
        DateTimeOffset timeAssigned,
        DateTimeOffset created)
    {
        Id = id;
        EmployeeId = employeeId;
        SequenceNumber = sequenceNumber;
        Username = username;
        StationName = stationName;
        Thing = thing;
        LocationId = locationId;
        TimeAssigned = timeAssigned;
        Created = created;
    }

    public long? Id { get; private set; }

    public int EmployeeId { get; private set; }

    public int SequenceNumber { get; private set; }

    public string Username { get; private set; }

    public string StationName { get; private set; }

    public WorkerTagDomain Thing { get; private set; }

    public int? LocationId { get; private set; }

    public DateTimeOffset TimeAssigned { get; private set; }

    public DateTimeOffset Created { get; private set; }

    public override string ToString()
    {
        // Enum.GetName gives the member name for Thing, or null for an undefined value, which
        // prints as nothing. Likewise, a null Id gives "[]" and a null LocationId leaves "loc:"
        // empty.
        return $"[{Id}],emp:{EmployeeId},seq:{SequenceNumber},{TimeAssigned},{Enum.GetName(typeof(WorkerTagDomain), Thing)},user:{Username},station:{StationName},loc:{LocationId},created:{Created}";
    }
}
