using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    /// <summary>
    /// The submission states a single touch payroll event moves through; the same strings as
    /// StpHistory's SubmitStatus constants.
    /// </summary>
    public static class StpStatus
    {
        public const string Uninitialised = StpHistory.SubmitStatus_Uninitialised;
        public const string Initialised = StpHistory.SubmitStatus_Initialised;
        public const string Sent = StpHistory.SubmitStatus_Sent;
        public const string Pending = StpHistory.SubmitStatus_Pending;
        public const string Accepted = StpHistory.SubmitStatus_Accepted;
        public const string Rejected = StpHistory.SubmitStatus_Rejected;
        public const string Regenerated = StpHistory.SubmitStatus_Regenerated;
    }

    /// <summary>
    /// A pay event was lodged; AcceptedBy is the user who sent it and Response what came back.
    /// </summary>
    public record StpSentEvent(Guid Id, Guid StpGuid, DateTime PayPeriodStart, string EmployerName, DateTimeOffset SentAt,
        string AcceptedBy, string Response, int EventStream = YummyEventStreams.Payroll) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<StpSentEvent>.Create(this, orgCode, username, stationName, StpGuid);
    }

    /// <summary>
    /// The outcome of a lodged pay event was received; Status is one of StpStatus.
    /// </summary>
    public record StpResponseReceivedEvent(Guid Id, Guid StpGuid, DateTime PayPeriodStart, string EmployerName, string Status,
        DateTimeOffset ReceivedAt, string Response, int EventStream = YummyEventStreams.Payroll) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<StpResponseReceivedEvent>.Create(this, orgCode, username, stationName, StpGuid);
    }

    /// <summary>
    /// The payload of a pay event not yet accepted was built again.
    /// </summary>
    public class StpRegeneratedEvent : IYummyEvent
    {
        public StpRegeneratedEvent(Guid id, Guid stpGuid, DateTimeOffset regenDate)
        {
            Id = id;
            StpGuid = stpGuid;
            RegenDate = regenDate;
        }

        public Guid Id { get; private set; }
        public Guid StpGuid { get; private set; }
        public DateTimeOffset RegenDate { get; private set; }
        public int EventStream => YummyEventStreams.Payroll;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<StpRegeneratedEvent>.Create(this, orgCode, username, stationName, StpGuid);
    }

    /// <summary>
    /// An accepted pay event was replaced by an update event with a new payload.
    /// </summary>
    public class StpReplacedEvent : IYummyEvent
    {
        public StpReplacedEvent(Guid id, Guid stpGuid, DateTimeOffset regenDate)
        {
            Id = id;
            StpGuid = stpGuid;
            RegenDate = regenDate;
        }

        public Guid Id { get; private set; }
        public Guid StpGuid { get; private set; }
        public DateTimeOffset RegenDate { get; private set; }
        public int EventStream => YummyEventStreams.Payroll;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<StpReplacedEvent>.Create(this, orgCode, username, stationName, StpGuid);
    }

    /// <summary>
    /// The payload of a pay event was updated in place.
    /// </summary>
    public class StpUpdatedEvent : IYummyEvent
    {
        public StpUpdatedEvent(Guid id, Guid stpGuid, DateTimeOffset regenDate)
        {
            Id = id;
            StpGuid = stpGuid;
            RegenDate = regenDate;
        }

        public Guid Id { get; private set; }
        public Guid StpGuid { get; private set; }
        public DateTimeOffset RegenDate { get; private set; }
        public int EventStream => YummyEventStreams.Payroll;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<StpUpdatedEvent>.Create(this, orgCode, username, stationName, StpGuid);
    }
}
