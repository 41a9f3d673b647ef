/*
 * Read-only pairing of a tray number with the time that tray was last used.
 */
using Yummy.List;

namespace Yummy.Picking
{
    public class TrayLastPickInfo
    {
        public int TrayNumber { get; private set; }
        public DateTime LastUsed { get; private set; }

        public TrayLastPickInfo(int trayNumber, DateTime lastUsed)
        {
            TrayNumber = trayNumber;
            LastUsed = lastUsed;
        }
    }
}
