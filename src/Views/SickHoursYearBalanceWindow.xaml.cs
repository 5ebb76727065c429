/*
 * Window for the yearly sick hours balance. It closes on any ViewModelCloseMessage and, after
 * SourceInitialized, puts the system menu and buttons back in the title bar.
 */
using CommunityToolkit.Mvvm.Messaging;
using DraveLia.MyProjectName.Models;
using System;
using System.Windows;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// SickHoursYearBalanceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SickHoursYearBalanceWindow : Window, IRecipient<ViewModelCloseMessage>
    {
        public SickHoursYearBalanceWindow()
        {
            InitializeComponent();
            // 若需要保留系统右上角的按钮样式，则加入这行代码
            this.SourceInitialized += new EventHandler(MySourceInitialized);
            // 注册关闭窗口消息
            WeakReferenceMessenger.Default.Register(this);
        }

        /// <summary>
        /// 接收消息并进行相应的操作
        /// </summary>
        public void Receive(ViewModelCloseMessage message)
        {
            // The messenger holds this window only weakly, so registration by itself does not keep
            // it alive.
            this.Close();
        }

        private void MySourceInitialized(object sender, EventArgs e)
        {
            WindowHelper.SetWindowStyle(this);
        }
    }
}
