using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// Picks a year and a pay period; shown in a dialog host by the SelectWeek commands.
    /// </summary>
    public partial class DateSelectorView : UserControl
    {
        public DateSelectorView()
        {
            InitializeComponent();
        }
    }
}
