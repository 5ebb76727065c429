/*
 * Code-behind for a time punches window that only loads its XAML layout.
 */
using System.Windows;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// TimePunchesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TimePunchesWindow : Window
    {
        public TimePunchesWindow()
        {
            InitializeComponent();
        }
    }
}
