/*
 * Code-behind of the sick hours report view; it only loads its XAML, and its host supplies the
 * data context.
 */
using CommunityToolkit.Mvvm.Messaging;
using DraveLia.MyProjectName.Models;
using System.Windows;
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// SickHoursReportView.xaml 的交互逻辑
    /// </summary>
    public partial class SickHoursReportView : UserControl
    {
        public SickHoursReportView()
        {
            InitializeComponent();
        }
    }
}
