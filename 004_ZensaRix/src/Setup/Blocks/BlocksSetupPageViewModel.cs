/*
 * Exposes the Blocks page to the Setup shell; loading only asks the shared Blazor host state to
 * refresh.
 */
using System;
using System.Threading.Tasks;
using Yummy.Client.UI;
using ZensaRix.Blazor;

namespace ZensaRix.Setup.Blocks
{
    public sealed class BlocksSetupPageViewModel : NavigationViewModelBase, ISetupPage
    {
        private readonly FmsBlazorHostState hostState;

        public BlocksSetupPageViewModel(FmsBlazorHostState hostState)
        {
            this.hostState = hostState ?? throw new ArgumentNullException(nameof(hostState));
            Title = "Blocks";
        }

        public Task LoadAsync()
        {
            hostState.RequestBlocksSetupRefresh();
            // The returned task is already complete, so the shell's await ends as soon as the
            // request has been made.
            return Task.CompletedTask;
        }
    }
}
