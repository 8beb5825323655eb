using MelmeZo.Models;
using System.Windows;
using System.Windows.Controls;

namespace MelmeZo.Components
{
    /// <summary>
    /// UserControl for showing network information, but saved networks instead of scanned ones.
    /// </summary>
    public partial class SavedNetworkDetails : UserControl
    {
        /// <summary>
        /// Request the saved network details
        /// </summary>
        public Models.Network network { set {
                // The property is write-only: each assignment overwrites the labels, and a null
                // value throws. A network is in range when it has a signal reading.
                this.InRangeLabel.Text = value.SingalStrength > -100 ? "Yes" : "No";
                this.DateAddedLabel.Text = value.SSID;
                this.SecurityLabel.Text = value.SecurityType;
            } }

        public SavedNetworkDetails()
        {
            InitializeComponent();
        }
    }
}
