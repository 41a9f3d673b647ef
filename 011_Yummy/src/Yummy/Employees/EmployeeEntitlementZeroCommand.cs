using System;
using Yummy.Types;

namespace Yummy.Employees
{
    /// <summary>
    /// Command to zero an employee's entitlement balance.
    /// </summary>
    public record ZeroEmployeeEntitlementsCommand(
        Guid Id,
        int EmployeeId,
        DateTime AsOfDate,
        int? EntitlementTypeId
    ) : IYummyCommand
    {
        /// <summary>
        /// A null EntitlementTypeId is carried through to the event unchanged.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<ZeroEmployeeEntitlementsCommand>.Create(this, orgCode, username, stationName);
        }

        /// <summary>
        /// Aggregate function that responds to a command request and returns an event.
        /// </summary>
        public EmployeeEntitlementsZeroedEvent Accept()
        {
            // The event reuses the command Id, unlike deactivation, and passes 10 explicitly for
            // the stream.
            return new EmployeeEntitlementsZeroedEvent(Id, EmployeeId, AsOfDate, EntitlementTypeId, 10);
        }
    }

    /// <summary>
    /// Event indicating employee entitlements have been zeroed.
    /// </summary>
    public record EmployeeEntitlementsZeroedEvent(
        Guid Id,
        int EmployeeId,
        DateTime AsOfDate,
        int? EntitlementTypeId,
        int EventStream = 10
    ) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<EmployeeEntitlementsZeroedEvent>.Create(this, orgCode, username, stationName);
        }
    }

    /// <summary>
    /// Command to delete the last employee entitlement zero record.
    /// </summary>
    public record DeleteLastEmployeeEntitlementZeroCommand(
        Guid Id,
        int EmployeeId,
        int ContractorId,
        int EntitlementTypeId,
        int AccrualId
    ) : IYummyCommand
    {
        /// <summary>
        /// EntitlementTypeId is required here, whereas zeroing allows it to be null.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<DeleteLastEmployeeEntitlementZeroCommand>.Create(this, orgCode, username, stationName);
        }

        /// <summary>
        /// Aggregate function that responds to a command request and returns an event.
        /// </summary>
        public EmployeeEntitlementZeroDeletedEvent Accept()
        {
            // Reuses the command Id and stream 10; ContractorId and AccrualId together with the
            // type identify the zero record being undone.
            return new EmployeeEntitlementZeroDeletedEvent(Id, EmployeeId, ContractorId, EntitlementTypeId, AccrualId, 10);
        }
    }
}
