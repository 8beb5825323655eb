/*
 * A WPF user control whose constructor just loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace MelmeZo.Components
{
    public partial class InitBackground : UserControl
    {
        public InitBackground()
        {
            // Builds the control's visual tree from its XAML markup.
            InitializeComponent();
        }
    }
}
