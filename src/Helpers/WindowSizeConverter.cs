using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MelmeZo.Helpers;

/// <summary>
/// Multiplies a bound size by the factor in the converter parameter; one-way only.
/// </summary>
public class WindowSizeConverter : IValueConverter
{
  public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
  {
    // The parameter is parsed with the invariant culture so "0.5" works on every locale, e.g. 800
    // * 0.5 = 400.
    Double result = System.Convert.ToDouble(value) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

    // Returned as a string, which the binding converts back to the target type.
    return result.ToString("G0", CultureInfo.InvariantCulture);
  }

  public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
  {
    return DependencyProperty.UnsetValue;
  }
}
