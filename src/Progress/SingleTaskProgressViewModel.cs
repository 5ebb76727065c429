/*
 * Runs one asynchronous job inside a MaterialDesign DialogHost dialog and exposes its progress
 * count, status text and elapsed seconds to the view. ExcuteQueueAsync, or the command generated
 * for ExecueAsync, resolves the view from the service provider if none is set, makes this object
 * its DataContext and shows it. When the dialog opens, ExecuteTask runs with this object as its
 * IProgress<T2>, so each Report call bumps Value and replaces Status. The finally block closes the
 * dialog and cancels CancellationTokenSource, which also ends the elapsed-time loop started in the
 * constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Progress
{
    /// <summary>
    /// 用于单任务的viewmodel类
    /// </summary>
    /// <typeparam name="T1">与当前viewmodel绑定的view</typeparam>
    /// <typeparam name="T2">执行的进度对象</typeparam>
    public partial class SingleTaskProgressViewModel<T1, T2> : ObservableObject, IProgress<T2>
        where T1 : UserControl
    {
        /// <summary>
        /// Used only to resolve the T1 view when View is still null.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// 显示单任务的Window
        /// </summary>
        [ObservableProperty]
        private T1? view;

        /// <summary>
        /// 执行的时长
        /// </summary>
        [ObservableProperty]
        private int executionTimeSeconds;

        /// <summary>
        /// 取消任务的token
        /// </summary>
        [ObservableProperty]
        private CancellationTokenSource cancellationTokenSource = new();

        /// <summary>
        /// 任务执行时MaterialDesignThemes.Wpf.DialogHost唯一标记
        /// </summary>
        [ObservableProperty]
        private string dialogIdentifier = "MyDialogHost";

        /// <summary>
        /// 任务
        /// </summary>
        [ObservableProperty]
        private Func<IProgress<T2>, CancellationToken, Task>? executeTask;

        /// <summary>
        /// 进度的描述
        /// </summary>
        [ObservableProperty]
        private string status = "Processing, please later... ";

        /// <summary>
        /// 进度的值
        /// </summary>
        [ObservableProperty]
        private int value;

        /// <summary>
        /// The timer starts at construction, not at execution, so ExecutionTimeSeconds also counts
        /// the time before ExcuteQueueAsync is called.
        /// </summary>
        public SingleTaskProgressViewModel(
            IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;

            // Adds one to ExecutionTimeSeconds about every second; it re-reads
            // CancellationTokenSource each pass and stops once that source is cancelled, as the end
            // of a run does.
            _ = Task.Run(async () =>
            {
                while (!CancellationTokenSource.Token.IsCancellationRequested)
                {
                    await Task.Delay(1000);

                    // Runs on a thread-pool thread, so this property change is raised off the UI
                    // thread.
                    this.ExecutionTimeSeconds++;
                }
            });
        }

        /// <summary>
        /// 执行并取消
        /// </summary>
        [RelayCommand(IncludeCancelCommand = true)]
        private async Task ExecueAsync(CancellationToken token = default)
            => await this.ExcuteQueueAsync(this.DialogIdentifier, token);

        /// <summary>
        /// 执行并取消
        /// </summary>
        public async Task ExcuteQueueAsync(object dialogIdentifier, CancellationToken token)
        {
            //显示入参请求的元素
            if (this.View == null)
            {
                // Resolved only on first use, so later runs reuse the same view instance;
                // GetRequiredService throws if T1 is not registered.
                this.View = this._serviceProvider.GetRequiredService<T1>();
            }

            // Lets the view's bindings read this object's Status, Value and ExecutionTimeSeconds.
            this.View.DataContext = this;

            //创建进度框Window
            await DialogHost.Show(this.View, dialogIdentifier, async (object sender, DialogOpenedEventArgs eventArgs) =>
            {
                try
                {
                    // 执行任务
                    if (this.ExecuteTask is not null)
                    {
                        // The task receives this object as its progress sink, so its reports
                        // arrive in Report below; it gets the token passed in, not
                        // CancellationTokenSource.
                        await this.ExecuteTask(this, token);
                    }

                    // Appends to the last reported status instead of replacing it, and is skipped
                    // whenever cancellation was requested, even if the task returned normally.
                    if (!token.IsCancellationRequested) this.Status += " 所有步骤完成。";

                }
                catch (Exception ex)
                {
                    // Any exception, including a cancellation exception from the token, is caught
                    // here and shown in Status instead of leaving the dialog handler.
                    this.Status = $"发生错误: {ex.Message}";
                }
                finally
                {
                    // The half-second pause keeps the final status visible before the dialog
                    // closes.
                    await Task.Delay(TimeSpan.FromSeconds(0.5));

                    eventArgs.Session.Close();

                    // A second close, passing false as the result, is tried only if the first call
                    // did not end the session.
                    if (!eventArgs.Session.IsEnded)
                    {
                        eventArgs.Session.Close(false);
                    }

                    // Cancelling here stops the elapsed-time loop; nothing in this class replaces
                    // the source, so later runs do not restart the count.
                    this.CancellationTokenSource.Cancel();
                }
            });
        }

        public void Report(T2 value)
        {
            // Value counts Report calls rather than holding a percentage: three reports give Value
            // 3, whatever T2 holds, while Status shows the reported value's string form.
            this.Value += 1;
            this.Status = $"{value}";
        }
    }
}
