/*
 * Code-behind for the schedules control, which does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// SchedulesView.xaml 的交互逻辑
    /// </summary>
    public partial class SchedulesView : UserControl
    {
        public SchedulesView()
        {
            InitializeComponent();
        }
    }
}
