/*
 * Code-behind for the payroll worksheet report control. It only loads its XAML and registers for
 * no messenger messages.
 */
using CommunityToolkit.Mvvm.Messaging;
using DraveLia.MyProjectName.Models;
using System.Windows;
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// PayrollWorksheetReportView.xaml 的交互逻辑
    /// </summary>
    public partial class PayrollWorksheetReportView : UserControl
    {
        public PayrollWorksheetReportView()
        {
            InitializeComponent();
        }
    }
}
