/*
 * Two WPF binding converters. One maps a string value to a RadioButton's checked state and back.
 * The other maps between a stored string and a WindowState.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace ZensaRix.Shell.Converters
{
  public class StringToRadioConverter : IValueConverter
  {
    public object? Convert(object? value, Type targetType, object parameter, CultureInfo culture)
    {
      // Compares the two ToString results with ordinal, case-sensitive equality, so value "A" with
      // parameter "a" gives false.
      if(value == null || parameter == null) return false;

      string stringValue = value.ToString();
      string testValue = parameter.ToString();
      return stringValue.Equals(testValue);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if(value == null || parameter == null) return null;

      // Returns the parameter string only when checked; unchecking returns null. A value that
      // isn't a bool throws InvalidCastException on the cast.
      bool flag = (bool) value;
      string parameterString = parameter.ToString();
      if(flag) return parameterString;
      return null;
    }
  }

  public class StringToWindowStateConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only the exact string "Maximized" maximizes; anything else, including null or "Minimized",
      // gives Normal.
      return ((value as string) == "Maximized" ? WindowState.Maximized : WindowState.Normal);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Anything other than Maximized, including Minimized or a value that isn't a WindowState, is
      // stored as an empty string.
      WindowState state = (value as WindowState?) ?? WindowState.Normal;
      if(state == WindowState.Maximized) return "Maximized";
      else return "";
    }
  }

}
