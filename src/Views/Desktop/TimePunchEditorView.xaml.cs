using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views.Desktop
{
    /// <summary>
    /// Edits a TimePunchEditorViewModel in the "EmployeeEditorViewDialogHost"; "done" submits.
    /// </summary>
    public partial class TimePunchEditorView : UserControl
    {
        public TimePunchEditorView()
        {
            InitializeComponent();
        }
    }
}
