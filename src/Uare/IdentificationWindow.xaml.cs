/*
 * Hosts fingerprint identification: the window builds its view model from named XAML controls,
 * shows messages sent through the default messenger in a snackbar with an action button, and stops
 * identification when closed. NullToBooleanConverter turns any non-null value into true and null
 * into false.
 */
using CommunityToolkit.Mvvm.Messaging;
using DPUruNet;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using DraveLia.MyProjectName.Models;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using Volo.Abp.DependencyInjection;

namespace DraveLia.MyProjectName.Uare;

/// <summary>
/// IdentificationWindow.xaml 的交互逻辑
/// </summary>
public partial class IdentificationWindow : Window, IRecipient<DraveLia.MyProjectName.Models.ViewModelMessage>
{
    public IdentificationWindow(IServiceProvider serviceProvider)
    {
        InitializeComponent();
        // Starts as a no-op logger and stays one unless the property is set from outside.
        Logger = NullLogger<IdentificationViewModel>.Instance;

        // Registration is weak, so the messenger does not keep the window alive.
        WeakReferenceMessenger.Default.Register<DraveLia.MyProjectName.Models.ViewModelMessage>(this);

        // This must follow InitializeComponent, because the named controls passed in are only
        // created there.
        var viewModel = new IdentificationViewModel(serviceProvider, identificationControlHost, SelectReaderButton.CommandParameter, ClockedNoteView);
        this.DataContext = viewModel;

        Closed += (sender, e) => { viewModel.StopIdentificationAsync(); };

        Closing += (sender, e) =>
        {
            // Closing is never cancelled.
            e.Cancel = false;
        };
    }

    public ILogger<IdentificationViewModel> Logger { get; set; }

    public void Receive(DraveLia.MyProjectName.Models.ViewModelMessage message)
    {
        // If the snackbar or its queue is null, the message is dropped; otherwise the action
        // button labelled Operate runs Excute.
        IdentificationSnackbar?.MessageQueue?.Enqueue(message.Message, message.Operate, () => { message.Excute(); });
    }
}

public class NullToBooleanConverter : MaterialDesignThemes.Wpf.Converters.BooleanConverter<bool>
{
    public NullToBooleanConverter()
    : base(true, false)
    { }

    public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // For example, any object gives TrueValue (true) and null gives FalseValue (false).
        return value is not null ? TrueValue : FalseValue;
    }

    public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        return null; // 通常这里不需要实现，因为这是一个单向绑定
    }
}
