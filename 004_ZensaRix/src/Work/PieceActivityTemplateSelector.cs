/*
 * Picks how a piecemeal activity is drawn. An activity with no category gets its own template, and
 * the first activity of each category in StaticPieceActivities gets a headered one.
 */
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Work
{
	public class PieceActivityTemplateSelector : DataTemplateSelector
	{



		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			TimesheetActivity a = item as TimesheetActivity;
			FrameworkElement element = container as FrameworkElement;
			if (string.IsNullOrEmpty(a.Category))
			{
				return element.FindResource("seriousActivityTemplate") as DataTemplate;
			}

			if(CustomPieceworkBatchEditVM.StaticPieceActivities == null)
			{
				return element.FindResource("plainActivityTemplate") as DataTemplate;
			}

			int index = CustomPieceworkBatchEditVM.StaticPieceActivities.IndexOf(a);
			if(index == -1)
			{
				return element.FindResource("plainActivityTemplate") as DataTemplate;
			}

			// An activity starts a new group when it is first in the list or when the one before
			// it has a different category.
			if(index == 0 || CustomPieceworkBatchEditVM.StaticPieceActivities[index - 1].Category != a.Category)
			{
				return element.FindResource("headeredActivityTemplate") as DataTemplate;
			}

			return element.FindResource("plainActivityTemplate") as DataTemplate;
		}
	}
}
