using System.Windows.Controls;
using DraveLia.MyProjectName.Models.UC;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// The query toolbar placed as "QueryToolbar" in the punch windows; its view model loads the
    /// locations and employees once the toolbar is shown.
    /// </summary>
    public partial class QueryToolbarView : UserControl
    {
        public QueryToolbarView()
        {
            InitializeComponent();
            Loaded += (_, _) => (DataContext as QueryToolbarViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
