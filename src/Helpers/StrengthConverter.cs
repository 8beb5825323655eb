/*
 * Compares a bound number with an integer threshold passed as the converter parameter and picks a
 * brush: the highlight brush at or above it, the system dark brush below it, and a transparent
 * brush when either side is not an integer.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MelmeZo.Helpers;
public class StrengthConverter : IValueConverter
{
    public SolidColorBrush OnBrush { get; set; }
    public SolidColorBrush OffBrush { get; set; }

    public StrengthConverter()
    {
        // set brushes
        var draridexColor = ResourceHelper.FindColor(Application.Current, "DRARIDEXColor") ?? new Color { A = 0xFF, R = 0x00, G = 0xAE, B = 0xEF };
        var defaultColor = SystemColors.ControlDarkColor;
        OnBrush = new SolidColorBrush(draridexColor);
        OffBrush = new SolidColorBrush(defaultColor);
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        int valueInt = 0;
        int parameterInt = 0;
        // Both sides go through ToString and Int32.TryParse; for example value 3 with parameter
        // "2" gives OnBrush, value 1 with "2" gives OffBrush, and parameter "high" gives
        // Transparent.
        if (Int32.TryParse(value.ToString(), out valueInt) && Int32.TryParse(parameter.ToString(), out parameterInt))
        {
            if (valueInt >= parameterInt)
            {
                return OnBrush;
            }
            else
            {
                return OffBrush;
            }
        }
        return Brushes.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
