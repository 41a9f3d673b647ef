/*
 * Reduces a set of performance workers to session evidence, stamping every wall-clock time with
 * the offset of the materialised start. Each worker becomes a participant with an
 * invariant-culture id, time segments built from its time records, and the times of its events
 * that count as work. Pack events are left out unless flagged as an issue. Separately, the
 * workers' events are searched for an open pack event recorded exactly at the materialised start.
 */
using Talredex.Work.Sessions;
using Yummy.Packing;
using Yummy.Work;

namespace Yummy.Performance;

public sealed record PerfSessionEvidence(
	SessionEvidenceSnapshot Snapshot,
	bool MaterialisedStartIsCredible);

public static class PerfSessionEvidenceAdapter
{
	public static PerfSessionEvidence Reduce(
		IEnumerable<IPerfWorker> workers,
		DateTimeOffset materialisedStart)
	{
		ArgumentNullException.ThrowIfNull(workers);

		// Materialised once because the workers are enumerated twice, once for the start check and
		// once for the participants.
		var workerArray = workers.ToArray();
		// Every conversion reuses this offset, so an 08:00 wall-clock value with a +10:00 start
		// becomes 08:00+10:00 and compares as equal to a start of 08:00+10:00.
		var offset = materialisedStart.Offset;
		// A null event list counts as empty, and only an exact instant match with an open pack
		// event counts.
		var startIsCredible = workerArray
			.SelectMany(worker => worker.GetEvents() ?? [])
			.OfType<PackEventRecord>()
			.Any(pack => pack.IsOpen
				&& TryToFarmTime(pack.RecordedAt, offset, out var packStart)
				&& packStart == materialisedStart);
		// The projection is lazy and runs only when the later ToArray call passes it to the
		// snapshot reducer.
		var participants = workerArray.Select(worker => new SessionParticipantEvidence
		{
			ParticipantId = worker.EmployeeId.ToString(System.Globalization.CultureInfo.InvariantCulture),
			TimeSegments = GetTimeSegments(worker.Times, offset),
			WorkEvents = (worker.GetEvents() ?? [])
				.Where(IsCredibleWorkEvent)
				.Select(workEvent => TryToFarmTime(workEvent.RecordedAt, offset, out var recordedAt)
					? new SessionWorkEventEvidence { OccurredAt = recordedAt }
					: null)
				.Where(workEvent => workEvent is not null)
				.Select(workEvent => workEvent!)
				.ToArray()
		});

		return new PerfSessionEvidence(
			SessionEvidenceSnapshotReducer.Reduce(participants.ToArray()),
			!startIsCredible);
	}

	// FarmTime.Now and its persisted keys are unspecified wall-clock values in
	// the farm's local zone. Assign that same zone before comparing session
	// boundaries and participant intervals; non-default UTC offsets must not skew them.
	private static SessionTimeSegmentEvidence[] GetTimeSegments(
		IEnumerable<WorkerTime> times,
		TimeSpan offset)
	{
		var segments = new List<SessionTimeSegmentEvidence>();

		foreach (var record in times ?? [])
		{
			// A record with a default or unconvertible start yields no segment at all.
			if (!TryToFarmTime(record.StartedAt, offset, out var startedAt))
			{
				continue;
			}

			DateTimeOffset? finishedAt = null;
			// The finish is kept only when it is strictly after the start, so a default or earlier
			// finish leaves the segment open with a null FinishedAt.
			if (record.FinishedAt > record.StartedAt
				&& TryToFarmTime(record.FinishedAt, offset, out var parsedFinishedAt))
			{
				finishedAt = parsedFinishedAt;
			}

			segments.Add(new SessionTimeSegmentEvidence
			{
				StartedAt = startedAt,
				FinishedAt = finishedAt
			});
		}

		return segments.ToArray();
	}

	/// <summary>
	/// The DateTime kind is discarded, so UTC or local values are relabelled with the offset rather
	/// than converted. A default value returns false, and the constructor's ArgumentException for
	/// out-of-range results or bad offsets also becomes false.
	/// </summary>
	private static bool TryToFarmTime(DateTime value, TimeSpan offset, out DateTimeOffset farmTime)
	{
		farmTime = default;
		if (value == default)
		{
			return false;
		}

		try
		{
			farmTime = new DateTimeOffset(
				DateTime.SpecifyKind(value, DateTimeKind.Unspecified),
				offset);
			return true;
		}
		catch (ArgumentException)
		{
			return false;
		}
	}

	/// <summary>
	/// Any event that is not a pack event counts, while pack events count only when IsIssue is set.
	/// </summary>
	private static bool IsCredibleWorkEvent(IPerfEvent workEvent) =>
		workEvent is not PackEventRecord pack || pack.IsIssue;
}
