/*
 * Collects punnet box labels into a print queue and renders them as a label sheet. The list
 * publishes its selected punnet type, which becomes CurrentPunnetType and clears the entered
 * count. The user enters how many punnets a box holds and adds a queue item. Generate turns each
 * queued item into a barcode, writes the sheet through BarcodeReporter and opens the file.
 * Activate and Deactivate both empty the queue and the selection, and Dispose ends the selection
 * subscription.
 */
using Prism.Commands;
using Yummy.Types;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Yummy.App;
using Yummy.Packing;
using Yummy.Reporter.Barcodes;

namespace ZensaRix.Setup;

/// <summary>
/// Builds the print queue of punnet box labels (a punnet type and the punnets in the box) and
/// renders it as a 2x5 sheet; the selected punnet type arrives from the list through an observable.
/// </summary>
public sealed class PunnetBoxPdfModuleViewModel : BindableBase, IDisposable
{
   private readonly FarmAppSettings farmApp;
   private readonly IDisposable selectionSubscription;
   private bool isGenerating;
   private string message;
   private PunnetTypePriceEditViewModel currentPunnetType;
   private int? candidateCount;

   public PunnetBoxPdfModuleViewModel(FarmAppSettings farmApp, IObservable<PunnetTypePriceEditViewModel?> listSelections)
   {
      this.farmApp = farmApp ?? throw new ArgumentNullException(nameof(farmApp));
      if (listSelections == null) throw new ArgumentNullException(nameof(listSelections));
      PrintItems = new ObservableCollection<PunnetBoxPdfPrintItemViewModel>();
      AddCandidateCommand = new DelegateCommand(ExecuteAddCandidate, CanAddCandidate);
      RemoveItemCommand = new DelegateCommand<PunnetBoxPdfPrintItemViewModel>(ExecuteRemoveItem);
      GenerateCommand = new DelegateCommand(ExecuteGenerate, CanGenerate);
      // Subscribed after the commands are created, because a selection delivered during Subscribe
      // runs the setters that raise AddCandidateCommand.
      selectionSubscription = listSelections.Subscribe(SetCurrentPunnetType);
   }

   public ObservableCollection<PunnetBoxPdfPrintItemViewModel> PrintItems { get; }
   public DelegateCommand AddCandidateCommand { get; }
   public DelegateCommand<PunnetBoxPdfPrintItemViewModel> RemoveItemCommand { get; }
   public DelegateCommand GenerateCommand { get; }

   public PunnetTypePriceEditViewModel CurrentPunnetType
   {
      get => currentPunnetType;
      private set
      {
         // HasCandidate is derived from this value, so its change is raised here along with the
         // add command's state.
         if (SetProperty(ref currentPunnetType, value))
         {
            RaisePropertyChanged(nameof(HasCandidate));
            AddCandidateCommand.RaiseCanExecuteChanged();
         }
      }
   }

   /// <summary>
   /// The punnets in one box.
   /// </summary>
   public int? CandidateCount
   {
      get => candidateCount;
      set
      {
         // A new count clears any earlier prompt or result message.
         if (SetProperty(ref candidateCount, value))
         {
            Message = null;
            AddCandidateCommand.RaiseCanExecuteChanged();
         }
      }
   }

   public bool HasCandidate => CurrentPunnetType != null;
   /// <summary>
   /// For example, one queued item gives "1 box label ready to print" and three give "3 box labels
   /// ready to print".
   /// </summary>
   public string SelectionSummary => PrintItems.Count == 0
      ? "No box labels added"
      : $"{PrintItems.Count} box label{(PrintItems.Count == 1 ? string.Empty : "s")} ready to print";

   public string Message
   {
      get => message;
      private set => SetProperty(ref message, value);
   }

   public void Activate()
   {
      PrintItems.Clear();
      SetCurrentPunnetType(null);
      Message = null;
      RaiseQueueState();
   }

   public void Deactivate()
   {
      PrintItems.Clear();
      SetCurrentPunnetType(null);
      Message = null;
      RaiseQueueState();
   }

   /// <summary>
   /// A new or cleared punnet type always starts with no count, so a count entered for one type is
   /// never carried over to another.
   /// </summary>
   private void SetCurrentPunnetType(PunnetTypePriceEditViewModel punnetType)
   {
      CurrentPunnetType = punnetType;
      CandidateCount = null;
      Message = null;
   }

   private bool CanAddCandidate() => HasCandidate && CandidateCount is > 0;

   private void ExecuteAddCandidate()
   {
      // Checked again here, so a call that arrives while the rule fails leaves a prompt instead of
      // adding an item. A null, zero or negative count fails the rule.
      if (!CanAddCandidate())
      {
         Message = "Select a punnet type and enter the number of punnets in a box.";
         return;
      }
      PrintItems.Add(new PunnetBoxPdfPrintItemViewModel(CurrentPunnetType, CandidateCount.Value));
      // Only the count is reset. The punnet type stays selected, so another box size of the same
      // type can be queued.
      CandidateCount = null;
      RaiseQueueState();
   }

   private void ExecuteRemoveItem(PunnetBoxPdfPrintItemViewModel item)
   {
      if (item != null && PrintItems.Remove(item)) RaiseQueueState();
   }

   private void RaiseQueueState()
   {
      RaisePropertyChanged(nameof(SelectionSummary));
      GenerateCommand.RaiseCanExecuteChanged();
   }

   private bool CanGenerate() => !isGenerating && PrintItems.Count > 0;

   /// <summary>
   /// Async void, so every failure is caught here and shown in Message.
   /// </summary>
   private async void ExecuteGenerate()
   {
      isGenerating = true;
      Message = "Generating label sheet...";
      GenerateCommand.RaiseCanExecuteChanged();
      try
      {
         // Each label's text is the count in N0 format, with the current culture's group
         // separator, then the description. For example, 1200 punnets gives "1,200 x " and the
         // description in an English culture.
         var barcodes = PrintItems
            .Select(item => new BarcodeShortVM($"{item.PunnetCount:N0} x {item.Description}",
               new PunnetBoxTag(item.PunnetTypeId, item.PunnetCount, null, null).GetBarcode()))
            .ToList();
         var barcodeReporter = await BarcodeReporter.Create(farmApp.OutputFolder, farmApp.Logger);
         string path = await barcodeReporter.GenerateSheet2x5(barcodes, "Punnet-box-labels", false);
         // UseShellExecute opens the generated file with whatever program the system associates
         // with it.
         Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
         Message = "Printable label sheet generated.";
      }
      catch (Exception ex)
      {
         Message = "Generating the label sheet failed: " + ex.Message;
      }
      finally
      {
         // Runs after success or failure, so Generate is enabled again as long as the queue is not
         // empty.
         isGenerating = false;
         GenerateCommand.RaiseCanExecuteChanged();
      }
   }

   public void Dispose()
   {
      selectionSubscription.Dispose();
      PrintItems.Clear();
   }
}
