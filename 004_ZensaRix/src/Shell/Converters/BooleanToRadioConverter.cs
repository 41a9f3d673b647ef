/*
 * Maps a bool to a radio button's checked state. Convert reports whether the bound bool equals the
 * target read from the converter parameter. ConvertBack returns that target only when the button
 * becomes checked, and null otherwise.
 */
using System;
using System.Diagnostics;
using System.Windows.Data;

namespace ZensaRix.Shell.Converters
{
	public class BooleanToRadioConverter : IValueConverter
	{
		public object Convert(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null || parameter == null) return false;
			var v = (bool)value;
			bool t = readTargetParameter(parameter);
			return v.Equals(t);
		}
		public object? ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			System.Diagnostics.Debug.WriteLine("ConvertBack {0}", parameter);
			if (value == null || parameter == null) return null;
			var v = (bool)value;
			bool t = readTargetParameter(parameter);
			if (v) return t;
			return null;
		}
		/// <summary>
		/// Accepts a boxed bool or text. Text that bool.TryParse rejects is judged by its first
		/// character, so "1" or "t" give true, while "0", "f" or "x" give false.
		/// </summary>
		private bool readTargetParameter(object parameter)
		{
			if (parameter == null) return false;
            if (parameter is bool b) return b;
			bool t;
			if (!bool.TryParse(parameter.ToString(), out t))
			{
				if (parameter.ToString().StartsWith("1")) t = true;
				else if (parameter.ToString().StartsWith("0")) t = false;
				else if (parameter.ToString().ToLower().StartsWith("t")) t = true;
				else if (parameter.ToString().ToLower().StartsWith("f")) t = false;
				else t = false;
			}
			return t;
		}
	}
}
