// Stand-in for MaterialDesignThemes.Wpf, which the package registry here does not serve: the Snackbar,
// its message queue, the DialogHost and BooleanConverter<T>, with only the members the program calls.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf.Converters")]
[assembly: XmlnsPrefix("http://materialdesigninxaml.net/winfx/xaml/themes", "materialDesign")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>Queues messages for a Snackbar; Enqueue may be called from any thread.</summary>
    public class SnackbarMessageQueue
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly Queue<(object Content, object? ActionContent, Action? ActionHandler)> _pending = new();
        private Snackbar? _snackbar;
        private bool _showing;

        public void Enqueue(object content) => Enqueue(content, null, null);

        public void Enqueue(object content, object? actionContent, Action? actionHandler) =>
            _dispatcher.BeginInvoke(() =>
            {
                _pending.Enqueue((content, actionContent, actionHandler));
                ShowNext();
            });

        internal void Attach(Snackbar snackbar)
        {
            _snackbar = snackbar;
            ShowNext();
        }

        private void ShowNext()
        {
            if (_showing || _snackbar is not { } snackbar || _pending.Count == 0) return;
            _showing = true;
            var (content, actionContent, actionHandler) = _pending.Dequeue();
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            void Hide()
            {
                timer.Stop();
                snackbar.Content = null;
                snackbar.Visibility = Visibility.Collapsed;
                _showing = false;
                ShowNext();
            }
            var panel = new DockPanel();
            if (actionContent != null)
            {
                var button = new Button { Content = actionContent, Margin = new Thickness(8, 0, 0, 0) };
                button.Click += (_, _) =>
                {
                    actionHandler?.Invoke();
                    Hide();
                };
                DockPanel.SetDock(button, Dock.Right);
                panel.Children.Add(button);
            }
            panel.Children.Add(new TextBlock { Text = content?.ToString(), TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });
            snackbar.Content = panel;
            snackbar.Visibility = Visibility.Visible;
            timer.Tick += (_, _) => Hide();
            timer.Start();
        }
    }

    /// <summary>Shows the messages of its queue one after another at the bottom of its parent.</summary>
    public class Snackbar : ContentControl
    {
        public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
            nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
            new PropertyMetadata(null, (d, e) => (e.NewValue as SnackbarMessageQueue)?.Attach((Snackbar)d)));

        /// <summary>
        /// A plain ContentControl with no template: a message appears by setting Content and
        /// Visibility, without the library's slide-in animation.
        /// </summary>
        public Snackbar()
        {
            Visibility = Visibility.Collapsed;
            VerticalAlignment = VerticalAlignment.Bottom;
            HorizontalAlignment = HorizontalAlignment.Center;
            Padding = new Thickness(16, 8, 16, 8);
            Background = new SolidColorBrush(Color.FromRgb(0x32, 0x32, 0x32));
            Foreground = Brushes.White;
        }

        public SnackbarMessageQueue? MessageQueue
        {
            get => (SnackbarMessageQueue?)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }
    }

    /// <summary>{materialDesign:MessageQueue}: a new queue for a Snackbar.</summary>
    public class MessageQueueExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => new SnackbarMessageQueue();
    }

    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogOpenedEventArgs : EventArgs
    {
        public DialogOpenedEventArgs(DialogSession session) => Session = session;

        public DialogSession Session { get; }
    }

    /// <summary>
    /// Unlike the library's, these arguments carry no Cancel method or session, so a closing
    /// handler cannot keep the dialog open.
    /// </summary>
    public class DialogClosingEventArgs : EventArgs
    {
        public DialogClosingEventArgs(object? parameter) => Parameter = parameter;

        public object? Parameter { get; }
    }

    /// <summary>One showing of a dialog; closing it ends the task of DialogHost.Show with the parameter.</summary>
    public class DialogSession
    {
        private readonly DialogHost _host;
        internal readonly TaskCompletionSource<object?> Result = new();

        internal DialogSession(DialogHost host) => _host = host;

        public bool IsEnded { get; internal set; }

        public void Close() => _host.CloseCore(this, null);

        public void Close(object? parameter) => _host.CloseCore(this, parameter);
    }

    /// <summary>
    /// Shows the content handed to Show over its own content, for the host whose Identifier matches.
    /// CloseDialogCommand, raised from inside the dialog, closes it with the command parameter.
    /// </summary>
    public class DialogHost : ContentControl
    {
        private static readonly List<DialogHost> LoadedHosts = new();

        public static readonly RoutedCommand CloseDialogCommand = new();

        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
            nameof(Identifier), typeof(object), typeof(DialogHost));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost));

        private DialogSession? _session;
        private DialogClosingEventHandler? _closing;

        static DialogHost()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            overlay.SetBinding(VisibilityProperty, new Binding(nameof(IsOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var card = new FrameworkElementFactory(typeof(Border));
            card.SetValue(Border.BackgroundProperty, Brushes.White);
            card.SetValue(Border.PaddingProperty, new Thickness(16));
            card.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            card.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DialogContent)) { RelativeSource = RelativeSource.TemplatedParent });
            card.AppendChild(dialog);
            overlay.AppendChild(card);
            root.AppendChild(overlay);
            TemplateProperty.OverrideMetadata(typeof(DialogHost),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(DialogHost)) { VisualTree = root }));
        }

        public DialogHost()
        {
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (_, e) =>
            {
                if (_session != null) CloseCore(_session, e.Parameter);
            }));
            Loaded += (_, _) => LoadedHosts.Add(this);
            Unloaded += (_, _) => LoadedHosts.Remove(this);
        }

        public object? Identifier
        {
            get => GetValue(IdentifierProperty);
            set => SetValue(IdentifierProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object? DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        public static Task<object?> Show(object content, object dialogIdentifier) =>
            Find(dialogIdentifier).ShowCore(content, null, null);

        public static Task<object?> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler) =>
            Find(dialogIdentifier).ShowCore(content, openedEventHandler, null);

        public static Task<object?> Show(object content, object dialogIdentifier, DialogClosingEventHandler closingEventHandler) =>
            Find(dialogIdentifier).ShowCore(content, null, closingEventHandler);

        public static bool IsDialogOpen(object dialogIdentifier) => Find(dialogIdentifier).IsOpen;

        public static void Close(object dialogIdentifier)
        {
            var host = Find(dialogIdentifier);
            if (host._session != null) host.CloseCore(host._session, null);
        }

        /// <summary>
        /// When several loaded hosts share the identifier, the one loaded last wins, whereas the
        /// library throws an InvalidOperationException for more than one match.
        /// </summary>
        private static DialogHost Find(object dialogIdentifier) =>
            LoadedHosts.LastOrDefault(h => Equals(h.Identifier, dialogIdentifier))
            ?? throw new InvalidOperationException($"No loaded DialogHost has the Identifier '{dialogIdentifier}'.");

        private Task<object?> ShowCore(object content, DialogOpenedEventHandler? opened, DialogClosingEventHandler? closing)
        {
            if (_session != null) throw new InvalidOperationException("DialogHost is already open.");
            var session = _session = new DialogSession(this);
            _closing = closing;
            DialogContent = content;
            IsOpen = true;
            opened?.Invoke(this, new DialogOpenedEventArgs(session));
            return session.Result.Task;
        }

        internal void CloseCore(DialogSession session, object? parameter)
        {
            if (session.IsEnded) return;
            // The handler runs first but cannot cancel, so closing always goes on to end the
            // session and complete the Show task with the parameter.
            _closing?.Invoke(this, new DialogClosingEventArgs(parameter));
            session.IsEnded = true;
            _session = null;
            IsOpen = false;
            DialogContent = null;
            session.Result.TrySetResult(parameter);
        }
    }
}

namespace MaterialDesignThemes.Wpf.Converters
{
    /// <summary>Converts true to TrueValue and anything else to FalseValue.</summary>
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public virtual object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is true ? TrueValue : FalseValue;

        public virtual object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            Equals(value, TrueValue);
    }
}
