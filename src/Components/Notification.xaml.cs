using System.Windows;
using System.Windows.Controls;

namespace MelmeZo.Components
{
    /// <summary>
    /// UserControl for a Notification Card
    /// </summary>
    public partial class Notification : UserControl
    {
        /// <summary>
        /// Constructor for the Notification Card
        /// </summary>
        public Notification()
        {
            // The card starts empty; this class sets neither Header nor NotifyText.
            InitializeComponent();
        }
    }
}
