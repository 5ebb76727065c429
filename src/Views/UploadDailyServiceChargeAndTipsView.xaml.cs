using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// UploadDailyServiceChargeAndTipsView.xaml 的交互逻辑
    /// </summary>
    public partial class UploadDailyServiceChargeAndTipsView : UserControl
    {
        public UploadDailyServiceChargeAndTipsView()
        {
            // Dialog content for the main window's "MyDialogHost"; whoever shows it sets the
            // DataContext to an UploadDailyServiceChargeAndTipsViewModel.
            InitializeComponent();
        }
    }
}
