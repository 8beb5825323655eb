/*
 * Pairs a Network model with a MenuItem that UpdateMenuItem refreshes.
 */
using System.Windows.Controls;
using MelmeZo.Models;

namespace MelmeZo.ViewModels;

public interface INetworkViewModel
{
    Network Network { get; set; }
    MenuItem MenuItem { get; }
    void UpdateMenuItem();
}
