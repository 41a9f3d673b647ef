/*
 * Code-behind for a view with a division list and a location list. Once loaded, it listens to its
 * view model, and whenever ListsLoaded turns true it replaces both lists' selections with the view
 * model's selected divisions and locations. Two buttons clear each selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Financial
{
    public partial class FinancialOverView : UserControl
    {
        public FinancialOverView()
        {
            InitializeComponent();
            this.Loaded += FinancialOverView_Loaded;
        }

        private void FinancialOverView_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is hooked only if the DataContext is already this view model type when
            // Loaded fires.
            if (DataContext is FinancialOverViewModel vm)
                vm.PropertyChanged += Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FinancialOverViewModel.ListsLoaded) && DataContext is FinancialOverViewModel vm)
            {
                if (!vm.ListsLoaded) return;
                // Sync ListBox selection from ViewModel
                divList.SelectedItems.Clear();
                locList.SelectedItems.Clear();
                foreach (string div in vm.selectedDivisions)
                {
                    // Divisions are plain strings, matched by value.
                    string? item = vm.Divisions.FirstOrDefault(a => a == div);
                    divList.SelectedItems.Add(item);
                }
                foreach (Yummy.List.Location loc in vm.selectedLocations)
                {
                    // Locations are matched by Id, so the selected object is the instance held in
                    // Locations, not the stored one.
                    Yummy.List.Location? item = vm.Locations.FirstOrDefault(a => a.Id == loc.Id);
                    locList.SelectedItems.Add(item);
                }
            }
        }

        private void btnDivClear_Click(object sender, RoutedEventArgs e)
        {
            divList.SelectedItems.Clear();
        }

        private void btnLocClear_Click(object sender, RoutedEventArgs e)
        {
            locList.SelectedItems.Clear();
        }
    }
}
