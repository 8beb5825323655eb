/*
 * WPF user control whose visuals are defined in its XAML markup.
 */
using System.Windows.Controls;


namespace MelmeZo.Components
{

    public partial class ConnectingAnimation : UserControl
    {
        public ConnectingAnimation()
        {
            // Loads that markup; without this call the control shows nothing.
            this.InitializeComponent();
        }
    }
}
