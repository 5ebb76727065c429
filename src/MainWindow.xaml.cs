/*
 * Hosts the main window. Its view model comes from the service provider, and it registers with
 * WeakReferenceMessenger for ViewModelMessage. Each received message appears in the snackbar with
 * an action that runs the message's Excute. On first render, the window runs InitCommand with a
 * new MultiTaskProgressView and queues a loading notice. Two converters are also defined for
 * bindings.
 */
using System.Reflection;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Extensions.Print.FastReportExtensions;
using Microsoft.Extensions.DependencyInjection;
using DraveLia.MyProjectName.Models;
using MaterialDesignThemes.Wpf;
using CommunityToolkit.Mvvm.Messaging;
using DraveLia.MyProjectName.Views;
using Serilog;

namespace DraveLia.MyProjectName;

/// <summary>
/// MainWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow : Window, IRecipient<ViewModelMessage>
{
    public MainWindow(IServiceProvider serviceProvider)
    {
        InitializeComponent();
        DataContext = serviceProvider.GetService<MainViewModel>();
        WeakReferenceMessenger.Default.Register<ViewModelMessage>(this);
        Title = $"Time Card Ver: {Assembly.GetEntryAssembly()?.GetName().Version}";
    }

    /// <summary>
    /// Releases mouse capture still held by a CalendarItem after a click, so the next click reaches
    /// other controls.
    /// </summary>
    private void Calendar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (Mouse.Captured is CalendarItem)
        {
            Mouse.Capture(null);
        }
    }

    protected override void OnContentRendered(EventArgs e)
    {
        // The command runs only when it is an IRelayCommand<object>; the progress view is its
        // parameter.
        if ((this.DataContext as MainViewModel).InitCommand is IRelayCommand<object>) (this.DataContext as MainViewModel).InitCommand.Execute(new MultiTaskProgressView());
        var messageQueue = MainSnackbar.MessageQueue;
        if (messageQueue != null)
        {
            var message = "启动中，数据加载中...";
            // Enqueues from a worker task instead of the render callback.
            Task.Factory.StartNew(() => { messageQueue.Enqueue(message); });
        }
    }

    public void Receive(ViewModelMessage message)
    {
        // message.Operate is the action button content; clicking that button calls message.Excute.
        MainSnackbar?.MessageQueue?.Enqueue(message.Message, message.Operate,
            () =>
            {
                message.Excute();
            });
    }
}

/// <summary>
/// With true mapped to false and false mapped to true, the converter inverts a boolean.
/// </summary>
public class MyInvertBooleanConverter : MaterialDesignThemes.Wpf.Converters.BooleanConverter<bool>
{
    public MyInvertBooleanConverter()
        : base(false, true)
    {
    }
}

/// <summary>
/// Packs two bound strings into a string[] command parameter. Any count other than two yields
/// Binding.DoNothing. A value that is null or not a string throws ArgumentNullException.
/// </summary>
public class DeleteTimePuncheCommandParameterConvert : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (values is { Length: 2 })
        {
            string l = values[0] as string ?? throw new ArgumentNullException(nameof(values));
            string r = values[1] as string ?? throw new ArgumentNullException(nameof(values));
            //将参数值放到集合中
            string[] results = { l, r };
            //返回给后台
            return results;
        }

        return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
    {
        // Binding back to the sources is not supported.
        throw new NotSupportedException();
    }
}
