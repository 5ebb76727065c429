/*
 * Code-behind for a window that only loads its XAML layout and adds no messaging or styling.
 */
using System.Windows;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// EmployeeTimeCartWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EmployeeTimeCartWindow : Window
    {
        public EmployeeTimeCartWindow()
        {
            InitializeComponent();
        }
    }
}
