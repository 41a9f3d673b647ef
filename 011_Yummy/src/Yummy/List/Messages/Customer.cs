/*
 * Message types for adding, updating and deleting customers, each as a command plus the event its
 * Accept produces. Accept copies the payload (the Customer object or the customer id) into a new
 * event with a freshly generated Guid rather than the command's own Id. Both events report
 * EventStream 60. Each type wraps itself for transport through Envelope<T>.Create with the
 * organisation code, user name and station name.
 */
using Yummy.Types;

namespace Yummy.List.Messages;

public class CustomerAddOrUpdateEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly Customer customerInfo;

    public CustomerAddOrUpdateEvent(Guid id, Customer customerInfo)
    {
        this.id = id;
        this.customerInfo = customerInfo;
    }
    
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<CustomerAddOrUpdateEvent>.Create(this, orgCode, username, stationName);
    }

    public int EventStream => 60;

    public Guid Id => id;

    public Customer CustomerInfo => customerInfo;
}

public class AddOrUpdateCustomerCommand : IYummyCommand
{
    private readonly Guid id;
    private readonly Customer customerInfo;

    public AddOrUpdateCustomerCommand(Guid id, Customer customerInfo)
    {
        this.id = id;
        this.customerInfo = customerInfo;
    }

    public CustomerAddOrUpdateEvent Accept()
    {
        // The event receives its own new Guid, so the command and event ids differ; the Customer
        // reference is passed on as it is.
        return new CustomerAddOrUpdateEvent(Guid.NewGuid(), customerInfo);
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<AddOrUpdateCustomerCommand>.Create(this, orgCode, username, stationName);
    }

    public Guid Id => id;

    public Customer CustomerInfo => customerInfo;
}

public class CustomerDeletedEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly int customerId;

    public CustomerDeletedEvent(Guid id, int customerId)
    {
        this.id = id;
        this.customerId = customerId;
    }
    
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<CustomerDeletedEvent>.Create(this, orgCode, username, stationName);
    }

    /// <summary>
    /// Shares stream number 60 with CustomerAddOrUpdateEvent.
    /// </summary>
    public int EventStream => 60;

    public Guid Id => id;

    public int CustomerId => customerId;
}

public class DeleteCustomerCommand : IYummyCommand
{
    private readonly Guid id;
    private readonly int customerId;

    public DeleteCustomerCommand(Guid id, int customerId)
    {
        this.id = id;
        this.customerId = customerId;
    }

    public CustomerDeletedEvent Accept()
    {
        // Only the integer customer id is carried forward, under a new Guid.
        return new CustomerDeletedEvent(Guid.NewGuid(), customerId);
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<DeleteCustomerCommand>.Create(this, orgCode, username, stationName);
    }

    public Guid Id => id;

    public int CustomerId => customerId;
}
