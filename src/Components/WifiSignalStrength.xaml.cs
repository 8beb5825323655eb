/*
 * Signal‑strength indicator exposing two bindable dependency properties: a quality rate (default
 * 1) and a connected flag held as a string (default "false"). Callers can recolor the bars by
 * changing the brushes of the StrengthConverter resource it uses.
 */
using System.Windows;
using System.Windows.Controls;
using MelmeZo.Helpers;


namespace MelmeZo.Components;

public partial class WifiSignalStrength : UserControl
{

    public static readonly DependencyProperty QualityRateValueProperty =
    DependencyProperty.Register(nameof(QualityRateValue), typeof(int),
        typeof(WifiSignalStrength), new UIPropertyMetadata(1));
    
    public static readonly DependencyProperty ConnectedValueProperty =
        DependencyProperty.Register(nameof(ConnectedValue), typeof(string),
            typeof(WifiSignalStrength), new UIPropertyMetadata("false"));

    public int QualityRateValue
    {   
        get => (int)GetValue(QualityRateValueProperty);
        set => SetValue(QualityRateValueProperty, value);
    }
    
    public string ConnectedValue
    {   
        get => (string)GetValue(ConnectedValueProperty);
        set => SetValue(ConnectedValueProperty, value);
    }

    public WifiSignalStrength()
    {
        // These are local values, which take precedence over values set by styles.
        QualityRateValue = 1;
        ConnectedValue = "false";
        InitializeComponent();
    }

    public void SetStrengthBrushes(System.Windows.Media.Color oncolor, 
                                    System.Windows.Media.Color offcolor)
    {
        // A resource of another type makes this return with no change. FindResource itself throws
        // when the key is absent.
        if (Strength.FindResource("StrengthConverter") is not StrengthConverter converter)
        {
            return;
        }

        // The brushes are changed in place, so every binding that uses this converter instance
        // picks up the new colors. InvalidateVisual then requests a redraw.
        converter.OnBrush.Color = oncolor;
        converter.OffBrush.Color = offcolor;

        InvalidateVisual();
    }
}
