using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// Interaction logic for EmployeesView.xaml
    /// </summary>
    public partial class EmployeesView : UserControl
    {
        public EmployeesView()
        {
            // Builds the element tree from EmployeesView.xaml; named elements stay null before
            // this.
            InitializeComponent();
        }
    }
}
