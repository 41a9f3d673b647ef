namespace ZensaRix.Setup
{
    /// <summary>
    /// The editor of one setup record (see SetupEditVMBase).
    /// </summary>
    public interface ISetupThingEditVM
    {
    }
}
