/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML through
 * InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Progress;

/// <summary>
/// SingleTaskProgressView.xaml
/// </summary>
public partial class SingleTaskProgressView : UserControl
{
    public SingleTaskProgressView()
    {
        this.InitializeComponent();
    }
}
