using System.Windows;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// The punches of a pay period, two weeks of days, whose times are edited in the grids.
    /// </summary>
    public partial class EditTimePunchesWindow : Window
    {
        public EditTimePunchesWindow()
        {
            InitializeComponent();
        }
    }
}
