using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Central;
using Yummy.List;
using Yummy.Types;

namespace ZensaRix.Shell.Common
{
    /// <summary>
    /// A tick list of locations used as a filter. It shows the active locations (SetActive) or all
    /// non-archived ones (NonArchived) out of those loaded; the ticked ones are SelectedIds, and no
    /// tick means no filter. Every change of the ticked set is published on CurrentChanged.
    /// </summary>
    public class FancyLocationVM : BindableBase, IDisposable
    {
        private readonly Organisation org;
        private readonly Subject<int[]> currentChanged = new();
        private Location[] all = [];
        private int[] selectedIds = [];

        public FancyLocationVM(Organisation org)
        {
            this.org = org;
        }

        public ObservableCollection<FancyLocationItem> Locations { get; } = new();

        public int[] SelectedIds => selectedIds;

        public IObservable<int[]> CurrentChanged => currentChanged.AsObservable();

        public void LoadAll(IEnumerable<Location> locations)
        {
            all = (locations ?? []).ToArray();
            NonArchived();
        }

        /// <summary>
        /// Shows only the locations with these ids.
        /// </summary>
        public void SetActive(IEnumerable<int> locationIds)
        {
            var ids = (locationIds ?? []).ToHashSet();
            show(all.Where(a => ids.Contains(a.Id)));
        }

        public void NonArchived()
        {
            show(all.Where(a => !a.Archived));
        }

        private void show(IEnumerable<Location> locations)
        {
            Locations.Clear();
            foreach (var location in locations)
            {
                // A location of another organisation carries its code in brackets.
                var name = location.OrgCode == null || location.OrgCode == org?.Code
                    ? location.Name
                    : location.DisplayName;
                Locations.Add(new FancyLocationItem(location, name, selectedIds.Contains(location.Id), onTicked));
            }
            // A ticked location that is no longer shown stops filtering.
            onTicked();
        }

        private void onTicked()
        {
            var ids = Locations.Where(a => a.IsSelected).Select(a => a.Location.Id).ToArray();
            if (ids.SequenceEqual(selectedIds)) return;
            selectedIds = ids;
            OnPropertyChanged(nameof(SelectedIds));
            currentChanged.OnNext(ids);
        }

        public void Dispose()
        {
            currentChanged.OnCompleted();
            currentChanged.Dispose();
        }
    }

    /// <summary>
    /// A location in the FancyLocationVM list with its tick.
    /// </summary>
    public class FancyLocationItem : BindableBase
    {
        private readonly Action ticked;
        private bool isSelected;

        public FancyLocationItem(Location location, string name, bool isSelected, Action ticked)
        {
            Location = location;
            Name = name;
            this.isSelected = isSelected;
            this.ticked = ticked;
        }

        public Location Location { get; }
        public string Name { get; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value == isSelected) return;
                isSelected = value;
                OnPropertyChanged();
                ticked();
            }
        }
    }
}
