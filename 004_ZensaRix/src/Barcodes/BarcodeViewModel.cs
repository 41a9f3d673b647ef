/*
 * Hosts a set of barcode modules and loads them together. The constructor keeps the modules in a
 * collection and exposes the first plain, box, control and field module it finds. RunQuery runs
 * every module's LoadAsync concurrently and raises IsLoading and the load command's CanExecute
 * around the run. Navigating to the view starts a load, and Dispose disposes each module that is
 * disposable.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Client.UI;

namespace ZensaRix.Barcodes
{
	public class BarcodeViewModel: NavigationViewModelBase, IDisposable
	{
		private readonly ObservableCollection<IBarcodeModule> modules;

		private bool hasLoaded;
		private bool isLoading;
		private bool isDisposed;

		public BarcodeViewModel()
		{
			modules = new ObservableCollection<IBarcodeModule>();
		}


		public BarcodeViewModel(IEnumerable<IBarcodeModule> modules)
		{
			LoadCommand = new DelegateCommand(ExecuteLoad, CanExecuteLoad);
			this.modules = new ObservableCollection<IBarcodeModule>(modules);

			// Each typed property holds the first matching module, or null if none of the modules
			// is of that type.
			PlainVM = modules.Where(a => a is PlainBarcodeVM).Cast<PlainBarcodeVM>().FirstOrDefault();
			BoxVM = modules.Where(a => a is BoxLabelVM).Cast<BoxLabelVM>().FirstOrDefault();
			ControlVM = modules.Where(a => a is ControlBarcodeVM).Cast<ControlBarcodeVM>().FirstOrDefault();
			FieldVM = modules.Where(a => a is FieldBarcodeVM).Cast<FieldBarcodeVM>().FirstOrDefault();

			

			isLoading = false;
		}
		public bool IsLoading => isLoading;
		public ObservableCollection<IBarcodeModule> Modules => modules;
		public PlainBarcodeVM PlainVM { get; private set; }
		public BoxLabelVM BoxVM { get; private set; }
		public ControlBarcodeVM ControlVM { get; private set; }
		public FieldBarcodeVM FieldVM { get; private set; }
		public DelegateCommand LoadCommand { get; private set; }

		private async void ExecuteLoad()
		{
			await RunQuery();
		}

		/// <summary>
		/// While a load is running the command is disabled, so a second load cannot start from it.
		/// </summary>
		private bool CanExecuteLoad() => !isLoading; 

		public async Task RunQuery()
		{
			isLoading = true;
			raise();

			try
			{
				// All loads run at once, and this await completes only when every one of them has
				// finished.
				await Task.WhenAll(modules.Select(a => a.LoadAsync()).ToArray());
			
				hasLoaded = true;
			}
			finally
			{
				// Because this runs in finally, the loading flag is cleared and the command is
				// re-enabled even when a module's load throws.
				isLoading = false;
				raise();
			}
		}

		public override void OnNavigatedTo()
		{
			base.OnNavigatedTo();
			RunQuery();
		}

		private void raise()
		{
			OnPropertyChanged(nameof(IsLoading));
			LoadCommand.RaiseCanExecuteChanged();
		}

		public void Dispose()
		{
			// Repeated calls do nothing after the first.
			if (isDisposed) return;
			isDisposed = true;

			// Only modules that implement IDisposable are disposed.
			foreach(IDisposable mod in modules.OfType<IDisposable>().ToArray())
			{
				mod.Dispose();
			}
		}
	}
}
