using System;
using Yummy.Types;
using Yummy.Sync;
using Yummy.Client.Sync;

namespace Yummy.Client.Sync;


/// <summary>
/// Wraps one sync slave for display, taking its title and starting status at construction.
/// </summary>
public class SyncInfoViewModel : BindableBase
{
    public ISyncSlave Slave { get; private set; }

    // Exposed properties for easy Binding
    public String Title { get; private set; }
    public SyncerStatus SyncerStatus { get; private set; }
    public String Message { get; private set; }

    /// <summary>
    /// The message starts empty, not null, so bindings show blank text until the first update.
    /// </summary>
    public SyncInfoViewModel(ISyncSlave slave)
    {
        Slave = slave;
        Title = slave.Title;
        SyncerStatus = slave.SyncroStatus;
        Message = String.Empty;
    }

    /// <summary>
    /// Updates the information stored in this view model for this slave.
    /// </summary>
    public void UpdateInfo(SyncerStatus newStatus, String message)
    {
        this.SyncerStatus = newStatus;
        this.Message = message;

        OnPropertyChanged(nameof(SyncerStatus));
        OnPropertyChanged(nameof(Message));
    }
}
