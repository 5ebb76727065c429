/*
 * Code-behind for the hours and wages report control, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// HoursAndWagesReportView.xaml 的交互逻辑
    /// </summary>
    public partial class HoursAndWagesReportView : UserControl
    {
        public HoursAndWagesReportView()
        {
            InitializeComponent();
        }
    }
}
