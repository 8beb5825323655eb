/*
 * A dialog window centered on a given point, with chainable setters for its header, subheader and
 * button texts. Its two buttons close it with a true or false DialogResult. Each setter stores the
 * text and writes it straight to its control.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelmeZo.Components;

public partial class ReusableDialog : Window
{
    private double CenterX;
    private double CenterY;

    string Header = "Title";
    string Subheader = "Subtitle";
    string ConfirmButtonTitle = "Confirm";
    string CancelButtonTitle = "Cancel";

    public ReusableDialog(double CenterX, double CenterY)
    {
        this.CenterX = CenterX;
        this.CenterY = CenterY;
        InitializeComponent();
        // Positioning uses the Width and Height present after InitializeComponent. For example,
        // center (500,400) with a 300×200 window gives Left 350 and Top 300.
        this.AdjustWindowPosition();
    }

    private void AdjustWindowPosition()
    {
        double top = this.CenterY - (this.Height / 2);
        double left = this.CenterX - (this.Width / 2);

        this.Top = top;
        this.Left = left;
    }

    public ReusableDialog SetHeader(string text)
    {
        this.Header = text;
        // The header also becomes the window title.
        this.Title = text;
        this.HeaderLabel.Text = this.Header;
        return this;
    }

    public ReusableDialog SetSubheader(string text)
    {
        this.Subheader = text;
        this.SubheaderLabel.Text = this.Subheader;
        return this;
    }

    public ReusableDialog SetConfirmButtonTitle(string text)
    {
        this.ConfirmButtonTitle = text;
        this.ConfirmButton.Content = this.ConfirmButtonTitle;
        return this;
    }

    public ReusableDialog SetCancelButtonTitle(string text)
    {
        this.CancelButtonTitle = text;
        this.CancelButton.Content = this.CancelButtonTitle;
        return this;
    }


    private void OnClick(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult closes a window opened with ShowDialog and becomes that call's
        // return value. It is only valid for a window shown modally.
        this.DialogResult = true;
    }

    private void OnCancel(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
    }
}
