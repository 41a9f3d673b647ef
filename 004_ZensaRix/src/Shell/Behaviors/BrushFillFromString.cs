/*
 * Lets XAML give a Button a resource key as a string and exposes the Brush found under that key
 * through a read-only attached property. Setting Icon runs OnIconChanged. That handler looks the
 * key up through the button's resource scope and stores the result in IconResource. Setting Icon
 * to null clears both properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZensaRix.Shell.Behaviors
{
	//Xaml Use: has property: IconResource <Brush>
	//          	<Button behaviors:BrushFillFromString.Icon="S5-ARROW2R-Fill" />
	public static class BrushFillFromString
	{
		#region DependencyProperty: Icon

		public static readonly DependencyProperty IconProperty =
			DependencyProperty.RegisterAttached("Icon", typeof(string), typeof(BrushFillFromString),
								   new FrameworkPropertyMetadata(OnIconChanged));

		public static string GetIcon(Button button)
		{
			if (button == null)
			{
				throw new ArgumentNullException(nameof(button));
			}

			return button.GetValue(IconProperty) as string;
		}

		public static void SetIcon(Button button, string icon)
		{
			if (button == null)
			{
				throw new ArgumentNullException(nameof(button));
			}

			button.SetValue(IconProperty, icon);
		}
		#endregion

		#region DependencyProperty: IconResource

		/// <summary>
		/// Only this class can write IconResource, through this key; other code reads it through
		/// IconResourceProperty.
		/// </summary>
		private static readonly DependencyPropertyKey _iconResourcePropertyKey =
			DependencyProperty.RegisterAttachedReadOnly("IconResource", typeof(Brush), typeof(BrushFillFromString),
			new FrameworkPropertyMetadata());

		public static readonly DependencyProperty IconResourceProperty =
			_iconResourcePropertyKey.DependencyProperty;

		public static Brush GetIconResource(Button button)
		{
			if (button == null)
			{
				throw new ArgumentNullException(nameof(button));
			}

			return button.GetValue(IconResourceProperty) as Brush;
		}

		private static void SetIconResource(Button button, Brush brush)
		{
			button.SetValue(_iconResourcePropertyKey, brush);
		}

		#endregion

		#region Event Handlers

		private static void OnIconChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			Button button = dependencyObject as Button;
			string icon = e.NewValue as string;
			if (icon == null)
			{
				button.ClearValue(IconProperty);
				// IconResource is read-only, so it can only be cleared through its key, not
				// through IconResourceProperty.
				button.ClearValue(_iconResourcePropertyKey);

				return;
			}

			button.SetValue(IconProperty, icon);

			// Find and apply resource
			Brush brush = button.TryFindResource(icon) as Brush;
			// TryFindResource gives null for a missing key, and the cast gives null for a resource
			// that is not a Brush, so in both cases IconResource becomes null.
			SetIconResource(button, brush);
		}
		#endregion
	}
}
