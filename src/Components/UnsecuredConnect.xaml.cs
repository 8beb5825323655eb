using System.Windows;
using System.Windows.Controls;

namespace MelmeZo.Components
{
    /// <summary>
    /// UserControl for Unsecured connections, page requests passwordless connection.
    /// </summary>
    public partial class UnsecuredConnect : UserControl
    {
        public UnsecuredConnect()
        {
            // Loads an empty grid, so the control shows no content of its own.
            InitializeComponent();
        }
    }
}
