/*
 * Builds a Separator whose look is replaced by a template made in code: a DockPanel holding one
 * Label with the given text at font size 10 in Montserrat, so the usual separator line is not
 * drawn.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MelmeZo.Helpers
{
    internal class ControlHelpers
    {
        public static Separator LabeledSeparator(string label)
        {
            var separator = new Separator();
            var separatorTemplate = new ControlTemplate();
            var dockPanel = new FrameworkElementFactory(typeof(DockPanel));
            separatorTemplate.VisualTree = dockPanel;
            // Looked up directly in Application.Current.Resources by key, not through the element
            // tree.
            var montserrat = Application.Current.Resources["Montserrat"];
            var labelElement = new FrameworkElementFactory(typeof(Label));
            labelElement.SetValue(ContentControl.ContentProperty, label);
            labelElement.SetValue(Control.FontSizeProperty, 10.0);
            labelElement.SetValue(Control.FontFamilyProperty, montserrat);
            dockPanel.AppendChild(labelElement);
            separator.Template = separatorTemplate;
            return separator;
        }
    }
}
