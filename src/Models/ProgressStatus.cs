/*
 * Holds one progress entry as observable properties for data binding: ReadyStatus resets it, each
 * UpdateStatus advances Value by Step, and CompletedStatus or ExceptionProgress ends it, each
 * returning the same instance for chaining.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models;

public partial class ProgressStatus : ObservableObject
{
    [ObservableProperty]
    private MultiProgressFunc task;

    [ObservableProperty]
    private string name;

    [ObservableProperty]
    private int minimum;

    [ObservableProperty]
    private int maximum;

    /// <summary>
    /// Changing Value also raises change notification for IsCompleted.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsCompleted))]
    private int value;

    [ObservableProperty]
    private string prompt;

    [ObservableProperty]
    private bool isIndeterminate;

    [ObservableProperty]
    private bool hasError;

    [ObservableProperty]
    private int step;

    public ProgressStatus(MultiProgressFunc _task)
    {
        Task = _task;
        Name = string.Empty;
        Maximum = 100;
        Prompt = string.Empty;
        Step = 1;
    }

    /// <summary>
    /// Uses exact equality, so a Value pushed past Maximum reads as not completed.
    /// </summary>
    public bool IsCompleted => Value == Maximum;

    public ProgressStatus ExceptionProgress(string message)
    {
        HasError = true;
        Prompt = message;

        return this;
    }

    /// <summary>
    /// Truncates the percent per step: maxCount 4 gives 25, but 3 gives 33, so three updates reach
    /// only 99. Above 100 the step is 0.
    /// </summary>
    public static int GetStep(int maxCount) => (int)(1.0 / maxCount * 100);

    public ProgressStatus ReadyStatus(string name, string message, int maxCount = 100)
    {
        Value = 0;

        Name = name;

        Prompt = message;

        Step = GetStep(maxCount);

        return this;
    }

    public ProgressStatus CompletedStatus(string message)
    {
        // Jumps straight to Maximum, so IsCompleted becomes true even when truncated steps fell
        // short.
        Value = Maximum;

        Prompt = message;

        return this;
    }

    public ProgressStatus UpdateStatus(string message)
    {
        Value += Step;

        Prompt = message;

        return this;
    }
}
