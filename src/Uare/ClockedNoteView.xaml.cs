using System.Windows.Controls;

namespace DraveLia.MyProjectName.Uare
{
    /// <summary>
    /// Interaction logic for ClockedNoteView.xaml
    /// </summary>
    public partial class ClockedNoteView : UserControl
    {
        /// <summary>
        /// Loads the XAML, which is only an empty Grid; the view has no logic of its own.
        /// </summary>
        public ClockedNoteView()
        {
            InitializeComponent();
        }
    }
}
