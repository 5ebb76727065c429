/*
 * Code-behind for the reader-selection control, which only loads its XAML layout.
 */
using DPUruNet;
using System.Windows;
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Uare;

/// <summary>
/// SelectFingerprintReaderView.xaml 的交互逻辑
/// </summary>
public partial class SelectFingerprintReaderView : UserControl
{
    public SelectFingerprintReaderView()
    {
        InitializeComponent();
    }
}
