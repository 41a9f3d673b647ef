/*
 * Holds which of three workspace modes is current; the setter is private, so the Show methods are
 * the only way to change Mode, and each raises change notification through SetProperty.
 */
using Yummy.Types;

namespace ZensaRix.Setup.Workspace
{
    public sealed class EntityWorkspaceState : BindableBase
    {
        private EntityWorkspaceMode mode;

        public EntityWorkspaceMode Mode
        {
            get => mode;
            private set => SetProperty(ref mode, value);
        }

        public void ShowOverview()
        {
            Mode = EntityWorkspaceMode.Overview;
        }

        public void ShowEditor()
        {
            Mode = EntityWorkspaceMode.Editor;
        }

        public void ShowModule()
        {
            Mode = EntityWorkspaceMode.Module;
        }
    }
}
