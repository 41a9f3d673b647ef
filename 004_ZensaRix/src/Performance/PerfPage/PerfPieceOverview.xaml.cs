/*
 * Code-behind for a WPF user control that only builds its XAML-defined content through
 * InitializeComponent and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Yummy.Performance;
using System.Reactive;
using System.Reactive.Subjects;
using Yummy.Work;
using CommunityToolkit.Mvvm.Messaging;
using ZensaRix.Work;

namespace ZensaRix.Performance.PerfPage;

public partial class PerfPieceOverview : UserControl
{
  public PerfPieceOverview()
  {
    InitializeComponent();
  }
}
