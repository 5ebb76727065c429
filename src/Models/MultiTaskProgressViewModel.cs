/*
 * Runs a queue of registered step delegates inside a DialogHost dialog while showing each step's
 * progress, a status line and the elapsed seconds. The constructor binds this instance to a view
 * and starts a background loop that counts seconds until CancellationTokenSource is cancelled.
 * Steps must be registered with AddTask before the execute command runs. The execute command opens
 * the dialog, runs the steps one at a time, closes the session and cancels the shared source,
 * which also stops the counter. CancelAsync cancels that same source.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemes.Wpf;
using DraveLia.MyProjectName.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DraveLia.MyProjectName.Models
{
   public partial class MultiTaskProgressViewModel : ObservableObject
   {
      /// <summary>
      /// The view shown in the dialog; its DataContext is always this instance.
      /// </summary>
      private readonly FrameworkElement _dialogView;

      /// <summary>
      /// Counts from construction, not from the start of the run, because the loop is started in
      /// the constructor.
      /// </summary>
      [ObservableProperty]
      private int executionTimeSeconds;

      public MultiTaskProgressViewModel(object parameter)
      {
         // Any other value, including null, falls back to a new MultiTaskProgressView.
         if (parameter is FrameworkElement dialogView)
         {
            _dialogView = dialogView;
            _dialogView.DataContext = this;
         }
         else
         {
            _dialogView = new MultiTaskProgressView();
            _dialogView.DataContext = this;
         }

         // 启动计时器任务
         Task.Run(async () =>
          {
             // Ticks once a second until CancellationTokenSource is cancelled, by the cancel
             // command or at the end of the run.
             while (!CancellationTokenSource.Token.IsCancellationRequested)
             {
                // The delay comes first, so the counter reads 1 after about one second.
                await Task.Delay(1000);
                ExecutionTimeSeconds++;
             }
          });
      }

      [ObservableProperty]
      private string status = "Processing, please later... ";

      // 存储任务的字典
      [ObservableProperty]
      private Dictionary<MultiProgressFunc, ProgressStatus> tasks = new Dictionary<MultiProgressFunc, ProgressStatus>();

      [ObservableProperty]
      private ObservableCollection<ProgressStatus> tasksProgressStatus = new ObservableCollection<ProgressStatus>();
      /// <summary>
      /// Handed to every step; no handler is attached here.
      /// </summary>
      [ObservableProperty]
      private IProgress<ProgressStatus> progressReport = new Progress<ProgressStatus>();
      [ObservableProperty]
      private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

      // 方法：添加任务
      public void AddTask(MultiProgressFunc func)
      {
         var status = new ProgressStatus(func) { Name = func.Method.Name! };
         TasksProgressStatus.Add(status);
         Tasks.Add(func, status);
      }

      [ObservableProperty]
      private string dialogIdentifier = "MyDialogHost";

      /// <summary>
      /// IncludeCancelCommand makes the toolkit generate ExecueCancelCommand, which cancels the
      /// token passed in here.
      /// </summary>
      [RelayCommand(IncludeCancelCommand = true)]
      private async Task ExecueAsync(CancellationToken token = default)
      {
         await ExcuteQueueAsync(DialogIdentifier, token);
      }

      private async Task ExcuteQueueAsync(string dialogIdentifier, CancellationToken token = default)
      {
         // DialogHost.Show completes only when the dialog closes, and the steps run in the opened
         // handler, so awaiting it covers the whole run.
         await DialogHost.Show(_dialogView, dialogIdentifier, async (object sender, DialogOpenedEventArgs eventArgs) =>
         {
            try
            {
               using var stepsCancellation = CancellationTokenSource.CreateLinkedTokenSource(token, CancellationTokenSource.Token);
               foreach (var task in Tasks.Keys)
               {
                  var taskStatus = Tasks[task];
                  // A step that throws skips the reset below, so its status stays indeterminate.
                  taskStatus.IsIndeterminate = true;
                  // The command's own token is linked with CancellationTokenSource, so CancelAsync
                  // reaches running steps too.
                  await task(ProgressReport, taskStatus, stepsCancellation.Token);
                  taskStatus.IsIndeterminate = false;
               }
               // A cancelled run keeps the cancel text.
               if (!stepsCancellation.IsCancellationRequested) Status = " 所有步骤完成。";
            }
            catch (Exception e)
            {
               // Any exception that leaves a step, a cancellation exception included, replaces the
               // current status with its message.
               Status = "发生错误: " + e.Message;
            }
            finally
            {
               // The half-second pause keeps the final status visible before the dialog closes.
               await Task.Delay(TimeSpan.FromSeconds(0.5));

               eventArgs.Session.Close();
               if (!eventArgs.Session.IsEnded)
               {
                  eventArgs.Session.Close(false);
               }
               // Stops the elapsed-time loop.
               CancellationTokenSource.Cancel();
            }
         });
      }

      [RelayCommand()]
      private async Task CancelAsync()
      {
         // Only the first call cancels and sets the status; later calls do nothing.
         if (!CancellationTokenSource.Token.IsCancellationRequested)
         {
            CancellationTokenSource.Cancel();
            Status = "任务已取消。";
         }
         await Task.CompletedTask;
      }
   }
}
