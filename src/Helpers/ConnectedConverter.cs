/*
 * Turns a true-like binding value into a brush of the application's "DRARIDEXColor" resource and
 * any other value into a brush of the system dark-dark control colour; it converts one way only.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MelmeZo.Helpers;
public class ConnectedConverter : IValueConverter
{
    public SolidColorBrush OnBrush { get; set; }
    public SolidColorBrush OffBrush { get; set; }

    public ConnectedConverter()
    {
        // set brushes
        var draridexColor = (Color?)Application.Current.FindResource("DRARIDEXColor") ?? new Color { A = 0xFF, R = 0x00, G = 0xAE, B = 0xEF };
        var defaultColor = SystemColors.ControlDarkDarkColor;
        // Both brushes are built once for each converter instance, so a later change to the
        // resource does not reach them.
        OnBrush = new SolidColorBrush(draridexColor);
        OffBrush = new SolidColorBrush(defaultColor);
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A boxed true or the exact lowercase text "true" matches.
        if (value is true || value.ToString() == "true")
        {
            return OnBrush;
        }
        return OffBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Converting a brush back to a value is not supported, so a two-way binding throws here.
        throw new NotImplementedException();
    }
}
