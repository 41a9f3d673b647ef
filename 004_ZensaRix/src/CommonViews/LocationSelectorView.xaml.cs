/*
 * Presents locations as checkable items and republishes the whole set of checked locations
 * whenever one changes. Each SelectableLocation owns a subject that fires only when its IsSelected
 * value actually changes. The view model subscribes to every item and, on each notification,
 * rebuilds the checked locations in list order and pushes that array through
 * SelectedLocationsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Controls;
using Yummy.List;
using Yummy.Types;

namespace ZensaRix.CommonViews;

/// <summary>
/// Interaction logic for LocationSelectorView.xaml
/// </summary>
public partial class LocationSelectorView : UserControl {

    public LocationSelectorView() {
        InitializeComponent();
    }
}


public class LocationSelectorViewModel : BindableBase {
    private readonly Subject<Location[]> subject = null!;
    private readonly IEnumerable<SelectableLocation> locations = null!;
    private bool isEnabled = true;

    public LocationSelectorViewModel() {
        var locations = new Location[] {
            new Location(1,"Main Farm"), new Location(2,"Hillside Farm"),new Location(3, "Orchard Lane")
        };
        this.locations = locations.Select(a => new SelectableLocation(a, isSelected: true)).ToArray();
        this.locations.First().IsSelected = false;
    }

    public LocationSelectorViewModel(Location[] locations, int[] selectedIds) {
        // An item starts checked only when its Id appears in selectedIds; for example ids [2] over
        // locations 1, 2 and 3 checks only the second.
        this.locations = locations.Select(a => new SelectableLocation(a, selectedIds.Contains(a.Id))).ToArray();
        // ToArray forces the lazy Select to run, so every item's subscription is actually made;
        // the returned subscriptions are discarded.
        _ = this.locations.Select(a => a.SelectionChanged.Subscribe(onLocationSelectionChanged)).ToArray();
        subject = new();
    }

    private void onLocationSelectionChanged(SelectableLocation sloc) {
        // The changed item passed in is not used; the full checked set is recomputed, so listeners
        // get a complete snapshot rather than a delta.
        var selectedLocations = locations.Where(a => a.IsSelected).Select(b => b.Location).ToArray();
        subject.OnNext(selectedLocations);
    }

    public bool IsEnabled { get => isEnabled; set {
            isEnabled = value;
            OnPropertyChanged();
        } }
    public IEnumerable<SelectableLocation> Locations => locations!;
    public IObservable<Location[]> SelectedLocationsChanged => subject.AsObservable();
}

public class SelectableLocation {
    private readonly Subject<SelectableLocation> subject;
    private bool isSelected;

    public SelectableLocation(Location location, bool isSelected) {
        Location = location;
        this.isSelected = isSelected;
        this.subject = new();
    }

    public Location Location { get; private set; }
    public bool IsSelected { get => isSelected; set {
            // Assigning the current value returns early, so no notification fires for a no-op.
            if (value == isSelected) { return; }
            isSelected = value;
            subject.OnNext(this);
        } }
    
    public IObservable<SelectableLocation> SelectionChanged => subject;
}
