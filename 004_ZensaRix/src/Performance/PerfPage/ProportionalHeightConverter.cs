/*
 * Scales a count against a maximum to give a bound height, e.g. 30 of 120 with no parameter gives
 * 25.0. An optional parameter replaces the default scale of 100.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZensaRix.Performance.PerfPage;
public class ProportionalHeightConverter : IMultiValueConverter
    {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
        // Fewer than two values, or a null in either one, gives a height of 0.0.
        if (values.Length < 2 || values[0] == null || values[1] == null) return 0.0;

        double count = System.Convert.ToDouble(values[0]);
        double max = System.Convert.ToDouble(values[1]);
        double scale = parameter != null ? System.Convert.ToDouble(parameter) : 100.0;

        // A max of zero or less gives 0.0 rather than dividing.
        if (max <= 0) return 0.0;
        return (count / max) * scale;
        }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
        throw new NotSupportedException();
        }
    }
