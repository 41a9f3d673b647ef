/*
 * Holds one sync entry's title, progress, status and message for data binding, and every setter
 * raises a change notification. IsSyncing, SyncedGood and SyncedBad are computed from the status,
 * so the Status setter announces them as well.
 */
using System;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Sync
{
    public class SyncStatusVM : BindableBase
    {
        private String title;
        private Int32 progress;
        private SyncerStatus status;
        private String message;

        public SyncStatusVM(String title, SyncerStatus status, String message, Int32 progress)
        {
            this.title = title;
            this.status = status;
            this.message = message;
            this.progress = progress;
        }







        public String Title { get => title; set { title = value; OnPropertyChanged(nameof(Title)); } }
        public Int32 Progress { get => progress; set { progress = value; OnPropertyChanged(nameof(Progress)); } }
        public SyncerStatus Status { get => status; set { status = value; OnPropertyChanged(nameof(Status)); OnPropertyChanged(nameof(IsSyncing)); OnPropertyChanged(nameof(SyncedGood)); OnPropertyChanged(nameof(SyncedBad)); } }
        public Boolean IsSyncing { get => status == SyncerStatus.Syncing; }
        public Boolean SyncedGood { get => status == SyncerStatus.Ok; }
        /// <summary>
        /// SyncedBad is true for every status other than Syncing and Ok, so each remaining
        /// SyncerStatus value counts as bad.
        /// </summary>
        public Boolean SyncedBad { get => !IsSyncing && !SyncedGood; }
        public String Message { get => message; set { message = value; OnPropertyChanged(nameof(Message)); } }


    }
}
