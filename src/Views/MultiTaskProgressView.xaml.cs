using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// The steps of a MultiTaskProgressViewModel, shown in its dialog host.
    /// </summary>
    public partial class MultiTaskProgressView : UserControl
    {
        public MultiTaskProgressView()
        {
            InitializeComponent();
        }
    }
}
