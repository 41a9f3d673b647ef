using System.Threading.Tasks;

namespace ZensaRix.Setup
{
    /// <summary>
    /// A page of the Setup screen; the shell loads it when it is selected.
    /// </summary>
    public interface ISetupPage
    {
        Task LoadAsync();
    }
}
