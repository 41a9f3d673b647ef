/*
 * Builds a queue of barcode labels and writes it to a printable 2x5 label sheet in one of three
 * kinds: numbered trays, container quantities or preset weigh-in quantities. Activate chooses the
 * kind and resets the state. Selections pushed by an external observable become CurrentDefinition.
 * The user enters CandidateValue, and AddCandidateCommand validates it and appends an immutable
 * print item to PrintItems. GenerateCommand maps every queued item to a BarcodeShortVM, asks
 * BarcodeReporter for the sheet and opens the resulting file. Deactivate clears the queue, and
 * Dispose ends the selection subscription.
 */
using Prism.Commands;
using Yummy.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Yummy.App;
using Yummy.Hardware;
using Yummy.Picking;
using Yummy.Reporter.Barcodes;

namespace ZensaRix.Setup;

/// <summary>
/// One queued label. Definition is null for items on a preset Quantity sheet, which is why
/// Description falls back to fixed text.
/// </summary>
public sealed class TrayBarcodePdfPrintItemViewModel
{
   public TrayBarcodePdfPrintItemViewModel(TrayDefinitionEditViewModel definition, TrayBarcodePdfKind kind, int value,
      int? payByType = null)
   {
      Definition = definition;
      Kind = kind;
      Value = value;
      PayByType = payByType;
   }

   public TrayDefinitionEditViewModel Definition { get; }
   public TrayBarcodePdfKind Kind { get; }
   public int Value { get; }
   public int? PayByType { get; }
   public string Description => Definition?.Description ?? "Picker Weigh-in quantity";
   public string DivisionCode => Definition?.Division?.DivisionCode;
   /// <summary>
   /// Examples: Tray with Value 1234 gives "Tray 1,234" in an English culture; ContainerQuantity 12
   /// with the inner basis gives "12 inner", and any other PayByType gives "outer"; the Quantity
   /// kind gives "1 tray" or "3 trays".
   /// </summary>
   public string ValueSummary => Kind == TrayBarcodePdfKind.Tray
      ? $"Tray {Value:N0}"
      : Kind == TrayBarcodePdfKind.ContainerQuantity
         ? $"{Value:N0} {(PayByType == (int)TrayContainerQuantityBasis.Inner ? "inner" : "outer")}"
         : $"{Value:N0} tray{(Value == 1 ? string.Empty : "s")}";
}

public sealed class TrayBarcodePdfModuleViewModel : BindableBase, IDisposable
{
   /// <summary>
   /// This is an exclusive upper bound, used only for container-quantity labels. Quantities 1 to
   /// 3,843 and definition ids 0 to 3,843 are accepted.
   /// </summary>
   private const int LabelValueLimit = 3844;

   private readonly FarmAppSettings farmApp;
   private readonly IDisposable selectionSubscription;
   private bool isGenerating;
   private string message;
   private TrayDefinitionEditViewModel currentDefinition;
   private int? candidateValue;
   private TrayBarcodePdfKind kind;
   private TrayContainerQuantityBasis selectedQuantityBasis;

   public TrayBarcodePdfModuleViewModel(FarmAppSettings farmApp, IObservable<TrayDefinitionEditViewModel> listSelections)
   {
      this.farmApp = farmApp ?? throw new ArgumentNullException(nameof(farmApp));
      if (listSelections == null) throw new ArgumentNullException(nameof(listSelections));
      PrintItems = new ObservableCollection<TrayBarcodePdfPrintItemViewModel>();
      AddCandidateCommand = new DelegateCommand(ExecuteAddCandidate, CanAddCandidate);
      RemoveItemCommand = new DelegateCommand<TrayBarcodePdfPrintItemViewModel>(ExecuteRemoveItem);
      GenerateCommand = new DelegateCommand(ExecuteGenerate, CanGenerate);
      // Each emitted selection replaces the current definition and resets the candidate. The
      // subscription is kept so that Dispose can end it.
      selectionSubscription = listSelections.Subscribe(SetCurrentDefinition);
   }

   public ObservableCollection<TrayBarcodePdfPrintItemViewModel> PrintItems { get; }
   public DelegateCommand AddCandidateCommand { get; }
   public DelegateCommand<TrayBarcodePdfPrintItemViewModel> RemoveItemCommand { get; }
   public DelegateCommand GenerateCommand { get; }

   public TrayDefinitionEditViewModel CurrentDefinition
   {
      get => currentDefinition;
      private set
      {
         // HasCandidate, AllowedQuantityBases and RangeSummary are all derived from the
         // definition, so bindings must be told they changed.
         if (SetProperty(ref currentDefinition, value))
         {
            RaisePropertyChanged(nameof(HasCandidate));
            RaisePropertyChanged(nameof(AllowedQuantityBases));
            RaisePropertyChanged(nameof(RangeSummary));
            AddCandidateCommand.RaiseCanExecuteChanged();
         }
      }
   }

   public int? CandidateValue
   {
      get => candidateValue;
      set
      {
         if (SetProperty(ref candidateValue, value))
         {
            // A new value clears any stale validation message from a previous rejected add.
            Message = null;
            AddCandidateCommand.RaiseCanExecuteChanged();
         }
      }
   }

   /// <summary>
   /// Preset Quantity sheets are filled by Activate and never take a typed candidate.
   /// </summary>
   public bool HasCandidate => Kind != TrayBarcodePdfKind.Quantity && CurrentDefinition != null;
   public bool IsContainerQuantity => Kind == TrayBarcodePdfKind.ContainerQuantity;
   public bool IsPresetQuantitySheet => Kind == TrayBarcodePdfKind.Quantity;
   public string Title => Kind == TrayBarcodePdfKind.Tray
      ? "Numbered trays"
      : Kind == TrayBarcodePdfKind.ContainerQuantity ? "Picking quantities" : "Weigh-in quantities";
   public string Instructions => Kind == TrayBarcodePdfKind.Tray
      ? "Select a Tray Definition from the list. Enter a tray number within its range and add it to the print collection."
      : Kind == TrayBarcodePdfKind.ContainerQuantity
      ? "For Field App Picking. Each label can select the matching container setup and set its inner or outer quantity. Traceable picking supports outer quantities only."
      : "For Field App Picker Weigh-in. First choose a fixed container type in the page settings, then scan a quantity label to replace the tray list with that many trays. These labels contain only a quantity.";
   public string InputLabel => Kind == TrayBarcodePdfKind.Tray ? "Tray number" : "Quantity";
   public string EmptySelectionMessage => Kind == TrayBarcodePdfKind.Tray
      ? "Select a Tray Definition from the list to prepare a barcode."
      : Kind == TrayBarcodePdfKind.ContainerQuantity
      ? "Select a Tray Definition from the list to prepare a container quantity barcode."
      : "This sheet is prefilled with quantities 1 to 10. No Tray Definition selection is used.";
   /// <summary>
   /// Examples: RangeStart 5 and RangeEnd 5 give "Fixed tray 5"; a range of 1 to 500 gives "Range
   /// 1–500".
   /// </summary>
   public string RangeSummary => CurrentDefinition == null ? null
      : CurrentDefinition.RangeStart == CurrentDefinition.RangeEnd
         ? $"Fixed tray {CurrentDefinition.RangeStart:N0}"
         : $"Range {CurrentDefinition.RangeStart:N0}–{CurrentDefinition.RangeEnd:N0}";
   public string SelectionSummary => PrintItems.Count == 0
      ? "No barcodes added"
      : $"{PrintItems.Count} barcode{(PrintItems.Count == 1 ? string.Empty : "s")} ready to print";

   public string Message
   {
      get => message;
      private set => SetProperty(ref message, value);
   }

   public TrayBarcodePdfKind Kind
   {
      get => kind;
      private set
      {
         if (SetProperty(ref kind, value))
         {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Instructions));
            RaisePropertyChanged(nameof(InputLabel));
            RaisePropertyChanged(nameof(EmptySelectionMessage));
            RaisePropertyChanged(nameof(HasCandidate));
            RaisePropertyChanged(nameof(IsContainerQuantity));
            RaisePropertyChanged(nameof(IsPresetQuantitySheet));
         }
      }
   }

   /// <summary>
   /// Outer is always offered, and Inner only when the definition has a PunnetType. The sequence is
   /// recomputed on each enumeration.
   /// </summary>
   public IEnumerable<TrayContainerQuantityBasis> AllowedQuantityBases
   {
      get
      {
         yield return TrayContainerQuantityBasis.Outer;
         if (CurrentDefinition?.PunnetType != null) yield return TrayContainerQuantityBasis.Inner;
      }
   }

   public TrayContainerQuantityBasis SelectedQuantityBasis
   {
      get => selectedQuantityBasis;
      set
      {
         if (SetProperty(ref selectedQuantityBasis, value)) AddCandidateCommand.RaiseCanExecuteChanged();
      }
   }

   /// <summary>
   /// Kind is set first because the prefill loop reads it. For the Quantity kind, the loop adds 1,
   /// 6, 2, 7, 3, 8, 4, 9, 5, 10 in that order, ten items covering 1 to 10.
   /// </summary>
   public void Activate(TrayBarcodePdfKind barcodeKind)
   {
      Kind = barcodeKind;
      PrintItems.Clear();
      SetCurrentDefinition(null);
      SelectedQuantityBasis = TrayContainerQuantityBasis.Outer;
      if (Kind == TrayBarcodePdfKind.Quantity)
         for (int quantity = 1; quantity <= 5; quantity++)
         {
            PrintItems.Add(new TrayBarcodePdfPrintItemViewModel(null, Kind, quantity));
            PrintItems.Add(new TrayBarcodePdfPrintItemViewModel(null, Kind, quantity + 5));
         }
      Message = null;
      RaiseQueueState();
   }

   public void Deactivate()
   {
      PrintItems.Clear();
      SetCurrentDefinition(null);
      Message = null;
      RaiseQueueState();
   }

   /// <summary>
   /// For the Tray kind, the candidate is prefilled with the range start; for other kinds it is
   /// cleared. If Inner was chosen and the new definition has no PunnetType, the basis falls back
   /// to Outer.
   /// </summary>
   private void SetCurrentDefinition(TrayDefinitionEditViewModel definition)
   {
      CurrentDefinition = definition;
      CandidateValue = Kind == TrayBarcodePdfKind.Tray ? definition?.RangeStart : null;
      if (!AllowedQuantityBases.Contains(SelectedQuantityBasis)) SelectedQuantityBasis = TrayContainerQuantityBasis.Outer;
      Message = null;
   }

   /// <summary>
   /// HasCandidate ensures CurrentDefinition is non-null before the range checks dereference it.
   /// For Tray, the range check is inclusive: with a range of 100 to 199, both 100 and 199 pass and
   /// 200 fails.
   /// </summary>
   private bool CanAddCandidate() => HasCandidate && CandidateValue is not null &&
      (Kind == TrayBarcodePdfKind.Tray
         ? CandidateValue >= CurrentDefinition.RangeStart && CandidateValue <= CurrentDefinition.RangeEnd
         : CandidateValue is > 0 and < LabelValueLimit && CurrentDefinition.Id is >= 0 and < LabelValueLimit);

   private void ExecuteAddCandidate()
   {
      // A rejected value leaves the queue unchanged and sets a message stating the accepted input.
      if (!CanAddCandidate())
      {
         Message = Kind == TrayBarcodePdfKind.Tray
            ? "Enter a tray number within the selected definition's range."
            : "Enter a quantity from 1 to 3,843. This container type may be too large for the label format.";
         return;
      }
      // The basis is stored only on ContainerQuantity items; Tray items get a null PayByType.
      int payByType = SelectedQuantityBasis == TrayContainerQuantityBasis.Inner
         ? (int)TrayContainerQuantityBasis.Inner
         : (int)TrayContainerQuantityBasis.Outer;
      PrintItems.Add(new TrayBarcodePdfPrintItemViewModel(CurrentDefinition, Kind, CandidateValue.Value,
         Kind == TrayBarcodePdfKind.ContainerQuantity ? payByType : null));
      // Clearing the candidate also clears Message through the setter, and it disables adding
      // until a new value is typed.
      CandidateValue = null;
      RaiseQueueState();
   }

   private void ExecuteRemoveItem(TrayBarcodePdfPrintItemViewModel item)
   {
      // Remove returns false for an item not in the queue, and then no notification is raised.
      if (item != null && PrintItems.Remove(item)) RaiseQueueState();
   }

   private void RaiseQueueState()
   {
      RaisePropertyChanged(nameof(SelectionSummary));
      GenerateCommand.RaiseCanExecuteChanged();
   }

   /// <summary>
   /// isGenerating blocks a second run while a sheet is still being produced.
   /// </summary>
   private bool CanGenerate() => !isGenerating && PrintItems.Count > 0;

   /// <summary>
   /// Every exception is caught inside this async void method, and the finally block re-enables the
   /// command after both success and failure.
   /// </summary>
   private async void ExecuteGenerate()
   {
      isGenerating = true;
      Message = "Generating label sheet...";
      GenerateCommand.RaiseCanExecuteChanged();
      try
      {
         var barcodeReporter = await BarcodeReporter.Create(farmApp.OutputFolder, farmApp.Logger);
         string fileTitle = Kind == TrayBarcodePdfKind.Tray
            ? "Picking-tray-barcodes"
            : Kind == TrayBarcodePdfKind.ContainerQuantity ? "Container-quantity-barcodes" : "Picker-weigh-in-quantities-1-to-10";
         string path = await barcodeReporter.GenerateSheet2x5(CreateBarcodes(PrintItems), fileTitle, false);
         // With UseShellExecute enabled, the generated file path opens in the program associated
         // with its file type.
         Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
         Message = "Printable label sheet generated.";
      }
      catch (Exception ex)
      {
         Message = "Generating the label sheet failed: " + ex.Message;
      }
      finally
      {
         isGenerating = false;
         GenerateCommand.RaiseCanExecuteChanged();
      }
   }

   internal static List<BarcodeShortVM> CreateBarcodes(IEnumerable<TrayBarcodePdfPrintItemViewModel> selections)
      => selections.Select(CreateBarcode).ToList();

   /// <summary>
   /// The caption uses the current-culture N0 format. The Quantity scancode uses invariant digits,
   /// so 1000 is encoded as "1000" whatever the user's culture.
   /// </summary>
   private static BarcodeShortVM CreateBarcode(TrayBarcodePdfPrintItemViewModel item)
      => item.Kind == TrayBarcodePdfKind.Tray
         ? new BarcodeShortVM($"{item.Description} {item.Value:N0}",
            TrayDefinition.MakeTrayBarcode(item.Value))
         : item.Kind == TrayBarcodePdfKind.ContainerQuantity
         ? new BarcodeShortVM(CreateContainerQuantityTitle(item),
            ContainerQuantity.MakeContainerQuantityLabel(item.Definition.Id, item.PayByType ?? (int)TrayContainerQuantityBasis.Outer, item.Value))
         : new BarcodeShortVM($"{item.Value:N0} tray{(item.Value == 1 ? string.Empty : "s")}",
            new Scancode(BarcodeType.Quantity, item.Value.ToString(CultureInfo.InvariantCulture)));

   /// <summary>
   /// For Inner, only the inner container name is used; for Outer, the outer name is used, falling
   /// back to the definition's ContainerName, and generic words replace a blank result. If the
   /// description already contains the container name, ignoring case, the name is not repeated.
   /// With Value 12 and container "Box", "Strawberry box 250g" gives "12 Strawberry box 250g",
   /// while "Strawberry 250g" gives "12 box Strawberry 250g".
   /// </summary>
   private static string CreateContainerQuantityTitle(TrayBarcodePdfPrintItemViewModel item)
   {
      bool inner = item.PayByType == (int)TrayContainerQuantityBasis.Inner;
      string container = inner
            ? item.Definition.PunnetType?.InnerContainerName
            : item.Definition.PunnetType?.OuterContainerName ?? item.Definition.ContainerName;
      if (string.IsNullOrWhiteSpace(container)) container = inner ? "inner container" : "container";
      string containerDescription = item.Description?.Trim() ?? string.Empty;
      return containerDescription.IndexOf(container.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0
         ? $"{item.Value:N0} {containerDescription}"
         : $"{item.Value:N0} {container.Trim().ToLower()} {containerDescription}".TrimEnd();
   }

   public void Dispose()
   {
      // Ending the subscription stops later list selections from reaching this instance.
      selectionSubscription.Dispose();
      PrintItems.Clear();
   }
}
