/*
 * Bindable state for one break row in a time punch editor: in and out times, paid flag, deletion
 * mark, and the Paid/Unpaid choices a picker can list.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DraveLia.MyProjectName.Models.Desktop;

public partial class TimePunchBreakEditorViewModel : ObservableObject
{
    [ObservableProperty] private long id;
    [ObservableProperty] private long userId;
    [ObservableProperty] private long? customBreakId;
    [ObservableProperty] private bool paid;
    [ObservableProperty] public TimeOnly @in;
    /// <summary>
    /// Nullable, so a break may have no end time.
    /// </summary>
    [ObservableProperty] public TimeOnly? @out;
    [ObservableProperty] public bool deleted;
    [ObservableProperty] private ObservableCollection<string> availablePaids = new(){"Paid", "Unpaid"};
}
