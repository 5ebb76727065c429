/*
 * Shows view-model notifications in this control's snackbar. Each ViewModelMessage sent on the
 * default messenger is queued with an action button that calls the message's Excute. Listening
 * starts in the constructor and stops when the control unloads.
 */
using CommunityToolkit.Mvvm.Messaging;
using DraveLia.MyProjectName.Models;
using System.Windows;
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// WeekServiceChargeAndTipsSheetView.xaml 的交互逻辑
    /// </summary>
    public partial class WeekServiceChargeAndTipsSheetView : UserControl, IRecipient<ViewModelMessage>
    {
        public WeekServiceChargeAndTipsSheetView()
        {
            InitializeComponent();

            WeakReferenceMessenger.Default.Register(this);
        }

        public void Receive(ViewModelMessage message)
        {
            // If the snackbar or its queue is null, the message is dropped without error.
            // WeekServiceChargeAndTipsView also listens, so while both controls are alive both of
            // them show the message.
            WeekServiceChargeAndTipsSheetViewSnackbar?.MessageQueue?.Enqueue(message.Message, message.Operate, () => { message.Excute(); });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<ViewModelMessage>(this);
        }
    }
}
