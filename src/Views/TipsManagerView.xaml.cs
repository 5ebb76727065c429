/*
 * Code-behind for the tips manager control, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// TipsManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class TipsManagerView : UserControl
    {
        public TipsManagerView()
        {
            InitializeComponent();
        }
    }
}
