/*
 * Names a work page and builds it asynchronously, for WorkViewModel to append to its pages.
 */
using System.Threading.Tasks;
using Yummy.Client.UI;

namespace ZensaRix.Work
{
    public interface IWorkPageLoader
    {
        string PageName { get; }
        Task<INavigationAware> LoadAsync();
    }
}
