/*
 * Keeps a sorted list of session stats behind a WPF collection view. Each change of the view's
 * current item is pushed to subscribers of SessionSelected. Unit names, a payable quantity and
 * per-unit totals are derived from the loaded sessions. LoadSessions replaces the list, raises
 * change notices for the derived properties and rebuilds WorkUnitTotals; SelectFirst,
 * SelectSession and ClearSessionCommand then move the current item. The derived properties cast
 * every session to WorkSessionVM, so the list may hold only that type.
 */
using Prism.Commands;using Yummy.Types;using System;using System.Collections.Generic;using System.Collections.ObjectModel;using System.Linq;using System.Reactive.Linq;using System.Reactive.Subjects;using System.Windows.Data;using Yummy.Performance;namespace ZensaRix.Performance;public class PickSessionsViewModel:BindableBase,IPerfSessions
{
 /// <summary>
 /// The subject is hot: a subscriber sees only selections made after it subscribes.
 /// </summary>
 public ObservableCollection<WorkSessionUnit> WorkUnitTotals { get; private set; } =new ObservableCollection<WorkSessionUnit>();Subject<ISessionStats> selectedSubject=new Subject<ISessionStats>();
 public PickSessionsViewModel()
 {
  ClearSessionCommand=new DelegateCommand(ExecuteClearSession);
  Sessions=new ObservableCollection<ISessionStats>();
  SessionsCV=new ListCollectionView(Sessions);
  SessionsCV.CurrentChanged+=SessionsCV_CurrentChanged;
 }
 private void SessionsCV_CurrentChanged(object sender,EventArgs e)
 {
  // The as cast gives null when nothing is current, so clearing the selection publishes null.
  var current=SessionsCV.CurrentItem as WorkSessionVM;
  selectedSubject.OnNext(current);
 }
 public ObservableCollection<ISessionStats> Sessions { get; private set; }
 public ListCollectionView SessionsCV { get; private set; }
 public IObservable<ISessionStats> SessionSelected{get {return selectedSubject.AsObservable();} }
 public string MainUnitNamePlural{get {return Yummy.List.PunnetType.Pluralise(MainUnitName);} }
 public string MainUnitName {get {return WorkSessionVM.GetMainVariantName(Sessions.Cast<WorkSessionVM>());} }
 public string MainUnitQty {get { return Sessions?.Cast<WorkSessionVM>().Sum(a=>a.PayableQty).ToString("N0");} }
 public string OuterUnitName {get {return WorkSessionVM.GetMainOuterName(Sessions.Cast<WorkSessionVM>());} }
 public string OuterUnitNamePlural{get {return Yummy.List.PunnetType.Pluralise(OuterUnitName);} }
 public string InnerUnitName{get {return WorkSessionVM.GetMainInnerName(Sessions.Cast<WorkSessionVM>());} }
 public string InnerUnitNamePlural{get {return Yummy.List.PunnetType.Pluralise(InnerUnitName);} }
 public DelegateCommand ClearSessionCommand { get; private set; }
 private void ExecuteClearSession(){SessionsCV.MoveCurrentTo(null);}
 public void LoadSessions(IEnumerable<ISessionStats> sessions)
 {
  Sessions.Clear();
  foreach (var session in sessions.OrderByDescending(a=>a.DivisionName).ThenBy(a=>a.LocationName)){Sessions.Add(session);}
  // The derived properties have no backing fields, so bindings refresh only through these notices.
  RaisePropertyChanged(nameof(MainUnitName));
  RaisePropertyChanged(nameof(MainUnitNamePlural));
  RaisePropertyChanged(nameof(MainUnitQty));
  RaisePropertyChanged(nameof(OuterUnitName));
  RaisePropertyChanged(nameof(OuterUnitNamePlural));
  RaisePropertyChanged(nameof(InnerUnitName));
  RaisePropertyChanged(nameof(InnerUnitNamePlural));
  displayPeriodTotals();
 }
 public void SelectFirst()
 {
  if (Sessions.Any()){SessionsCV.MoveCurrentToFirst();}
 }
 public void SelectSession(ISessionStats session)
 {
  // A session with no match, or a null session, leaves match null and clears the selection.
  var match=Sessions.FirstOrDefault(s=>s.SessionId==session?.SessionId);
  SessionsCV.MoveCurrentTo(match);
 }
 public void Clear()
 {
  Sessions.Clear();
  WorkUnitTotals.Clear();
 }
 private void displayPeriodTotals()
 {
  WorkUnitTotals.Clear();
  // A unit is kept only if some pay variant has a nonzero quantity; a unit with no variants is
  // dropped too.
  var units=Sessions.SelectMany(s=>s.GetUnits()).ToList().Where(a=>a.PayVariants.Any(v=>v.Quantity!=decimal.Zero)).ToList();
  foreach (var total in WorkSessionUnit.GroupByUnit(units)){WorkUnitTotals.Add(total);}
 }
}
