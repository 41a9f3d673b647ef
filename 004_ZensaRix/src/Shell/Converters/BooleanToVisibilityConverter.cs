/*
 * Two converters turn a bool into Visible or Collapsed and turn Visible back into true. Both
 * invert the result when the parameter is the string "False", read with bool.Parse. Both return
 * Collapsed when Convert throws. They differ on null: the first treats null as false, which a
 * "False" parameter turns into Visible. The second returns Collapsed for null before any
 * inversion.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZensaRix.Shell.Converters
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return InternalConvert(value, targetType, parameter);
        }

        /// <summary>
        /// Convert Back.
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture</param>
        /// <returns>Return value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return InternalConvertBack(value, targetType, parameter);
        }

        // utilities
        private object InternalConvert(object value, Type targetType, object parameter)
        {
            try
            {
                bool boolVal = false;
                // Any value that is not a bool, including null, leaves boolVal false.
                if (value is bool b)
                {
                    boolVal = b;
                }
                else if (value is bool?)
                {
                    boolVal = ((bool?)value).GetValueOrDefault();
                }

                // The parameter must be a string. bool.Parse accepts "True" or "False" in any
                // letter case; a non-string parameter or any other text throws, and the catch
                // below turns that into Collapsed. Example: value true with parameter "False"
                // gives Collapsed.
                if (parameter != null && !bool.Parse((string)parameter))
                {
                    boolVal = !boolVal;
                }

                if (boolVal)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
            catch (System.Exception) { }

            return Visibility.Collapsed;
        }

        public object InternalConvertBack(object value, Type targetType, object parameter)
        {
            // Only Visible maps back to true; Hidden, Collapsed or a non-Visibility value give
            // false before the optional inversion. No catch surrounds the parse here, so an
            // unparsable parameter's exception reaches the binding.
            bool result = (value is Visibility) && ((Visibility)value == Visibility.Visible);
            // ConvertBack parses the parameter as a string, the same way as Convert.
            if (parameter != null && !bool.Parse((string)parameter))
            {
                result = !result;
            }

            return result;
        }
    }


    public sealed class BooleanToVisibilityNullableCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return InternalConvert(value, targetType, parameter);
        }

        /// <summary>
        /// Convert Back.
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture</param>
        /// <returns>Return value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return InternalConvertBack(value, targetType, parameter);
        }

        // utilities
        private object InternalConvert(object value, Type targetType, object parameter)
        {
            try
            {
                bool isVisible = false;
                // Null is Collapsed whatever the parameter is, so an inverting "False" parameter
                // cannot make a missing value visible.
                if (value == null)
                {
                    return Visibility.Collapsed;
                }
                if (value is bool?)
                {
                    if (value == null)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        // Reached for any boxed bool, since a bool? that has a value is boxed as a
                        // plain bool.
                        isVisible = ((bool?)value).Value;
                    }
                }
                else if (value is bool)
                {
                    isVisible = (bool)value;
                }

                // Follows the same string-only parameter rule as the first converter. A parse
                // failure falls to the catch and yields Collapsed.
                if (parameter != null && !bool.Parse((string)parameter))
                {
                    isVisible = !isVisible;
                }
                if (isVisible)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
            catch (System.Exception) { }

            return Visibility.Collapsed;
        }

        public object InternalConvertBack(object value, Type targetType, object parameter)
        {
            bool result = (value is Visibility) && ((Visibility)value == Visibility.Visible);
            if (parameter != null && !bool.Parse((string)parameter))
            {
                result = !result;
            }

            return result;
        }
    }
}
