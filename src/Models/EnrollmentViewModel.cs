/*
 * Runs fingerprint enrollment for one employee. It finds a reader, hosts the reader library's
 * enrollment control inside a WPF WindowsFormsHost, and turns the control's callbacks into status
 * lines, log entries and bindable state. GetReaders has to run before StartEnrollment, because
 * StartEnrollment throws while CurrentReader is null. Each finished finger stores its template in
 * Fmds under its finger position, a delete removes that entry, and IsEnrollmentComplete tracks
 * whether any template remains. CompleteEnrollmentAsync passes the collected templates to the
 * employee view model, and every captured image is shown through CurrentFingerPrint.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.Integration;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DPCtlUruNet;
using DPUruNet;
using Serilog;

namespace DraveLia.MyProjectName.Models;

public partial class EnrollmentViewModel(EmployeeViewModel employeeViewModel) : ObservableObject
{

    #region Private Fields

    /// <summary>
    /// The employee whose templates are being collected; it receives Fmds when the enrollment is
    /// completed.
    /// </summary>
    [ObservableProperty] private EmployeeViewModel _employee = employeeViewModel;
    /// <summary>
    /// StartEnrollment creates this once and reuses it on later calls; its event handlers are
    /// attached only when it is created.
    /// </summary>
    private EnrollmentControl _enrollmentControl;
    /// <summary>
    /// GetReaders fills this, and CurrentReader is taken from its first entry.
    /// </summary>
    private ReaderCollection _readers;

    /// <summary>
    /// Disposed and set to null when a capture fails, so StartEnrollment throws until GetReaders
    /// runs again.
    /// </summary>
    [ObservableProperty] private Reader? _currentReader;
    
    /// <summary>
    /// Event log bound by the view; GetReaders and every callback handler append lines to it.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<string> status = [];

    /// <summary>
    /// Templates keyed by finger position; OnFinishEnroll adds with Dictionary.Add, which rejects a
    /// key that is already present, so a position must be deleted before it is enrolled again.
    /// </summary>
    [ObservableProperty] private Dictionary<int, Fmd> fmds = [];

    /// <summary>
    /// True from OnStartEnroll until the matching cancel, finish or failed capture; it gates
    /// CancelEnrollmentCommand.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CancelEnrollmentCommand))]
    private bool canCancelEnrollment;

    /// <summary>
    /// Gates CompleteEnrollmentCommand; the handlers set it from whether Fmds holds any template.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CompleteEnrollmentCommand))]
    private bool isEnrollmentComplete;

    /// <summary>
    /// Last view rendered from a capture; it is frozen so it can be bound from any thread.
    /// </summary>
    [ObservableProperty] private System.Windows.Media.Imaging.BitmapImage currentFingerPrint;
    #endregion Private Fields

    /// <summary>
    /// Expands one byte per pixel into a 24bpp bitmap by writing the same byte into all three
    /// channels, so bytes.Length should equal width × height; for example, a 2×1 input [10, 200]
    /// becomes [10,10,10, 200,200,200].
    /// </summary>
    private static Bitmap CreateBitmap(byte[] bytes, int width, int height)
    {
        var rgbBytes = new byte[bytes.Length * 3];

        for (var i = 0; i <= bytes.Length - 1; i++)
        {
            rgbBytes[i * 3] = bytes[i];
            rgbBytes[(i * 3) + 1] = bytes[i];
            rgbBytes[(i * 3) + 2] = bytes[i];
        }

        var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
    
        BitmapData rgbData = bitmap.LockBits(
            new Rectangle(0, 0, bitmap.Width, bitmap.Height), 
            ImageLockMode.WriteOnly, 
            PixelFormat.Format24bppRgb);

        // Rows are copied one at a time because Stride can be padded past Width × 3 to a multiple
        // of four; a width of 5 gives 15 pixel bytes but a stride of 16.
        for (var i = 0; i <= bitmap.Height - 1; i++)
        {
            IntPtr pos = new IntPtr(rgbData.Scan0.ToInt64() + (rgbData.Stride * i));

            // The source offset is unpadded (row × Width × 3), while the destination starts at
            // Scan0 + Stride × row.
            Marshal.Copy(rgbBytes, i * bitmap.Width * 3, pos, bitmap.Width * 3);
        }

        // Unlocking before returning lets the caller use and later dispose the bitmap.
        bitmap.UnlockBits(rgbData);
        return bitmap;
    }

    /// <summary>
    /// Bridges a GDI+ bitmap to WPF by encoding it as PNG in memory and decoding that stream into a
    /// BitmapImage.
    /// </summary>
    private static System.Windows.Media.Imaging.BitmapImage ConvertBitmapToBitmapImage(Bitmap bitmap)
    {
        using var memory = new MemoryStream();
        bitmap.Save(memory, ImageFormat.Png);
        // Save leaves the stream at its end, so it must be rewound before WPF reads it.
        memory.Position = 0;
        var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.StreamSource = memory;
        // OnLoad reads the whole stream during EndInit, so the using can dispose the MemoryStream
        // when the method returns.
        bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
        bitmapImage.EndInit();
        bitmapImage.Freeze();
        return bitmapImage;
    }

    /// <summary>
    /// Lists the connected readers, reports each one, and makes the first the current reader after
    /// disposing the previous one. It returns an already completed Task. Any failure is logged,
    /// added to Status and rethrown.
    /// </summary>
    [RelayCommand]
    [MemberNotNull(nameof(_readers))]
    public Task<Reader?> GetReaders()
    {
        try
        {
            _readers = ReaderCollection.GetReaders();

            // With no reader present this throws, and the catch below reports it before
            // rethrowing.
            if (0 == _readers.Count)
            {
                throw new InvalidOperationException($"Not Found reader.");
            }


            foreach (var reader in _readers)
            {
                Log.Information($"Found reader:  " + reader.Description.Name);
                Status.Add($"Found reader:" +
                                        $"\r\n {reader.Description.Id.ProductName}" +
                                        $"\r\n {reader.Description.Name}");
            }

            if (null != CurrentReader)
            {
                CurrentReader.Dispose();
                CurrentReader = null;

            }

            // Only the first reader is used, even when several are found.
            CurrentReader = _readers.First();
            return Task.FromResult(CurrentReader);
        }
        catch (Exception ex)
        {
            Log.Error(ex.Message, ex);
            Status.Add("Error:  " + ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Hosts the enrollment control in enrollmentHost. It throws InvalidOperationException when
    /// GetReaders has not set CurrentReader.
    /// </summary>
    [MemberNotNull(nameof(_enrollmentControl))]
    public Task StartEnrollment(WindowsFormsHost enrollmentHost)
    {
        if (CurrentReader is null)
        {
            throw new InvalidOperationException($"当前没有可用的指纹仪。");
        }
        
        // An existing control gets the current reader and is hosted again, so no second control
        // is made.
        if ( null != _enrollmentControl)
        {
            _enrollmentControl.Reader = CurrentReader;
            enrollmentHost.Child = _enrollmentControl;
            return Task.CompletedTask;
        }

        // The new control is bound to the current reader; its layout properties only place it
        // inside the host.
        _enrollmentControl = new EnrollmentControl(CurrentReader,  Constants.CapturePriority.DP_PRIORITY_COOPERATIVE)
        {
            BackColor = System.Drawing.SystemColors.Window,
            Location = new System.Drawing.Point(3, 3),
            Name = "ctlEnrollmentControl",
            AutoSize = true,
            TabIndex = 0
        };

        // Handlers are attached only here, so the reuse path above never attaches a handler twice.
        _enrollmentControl.OnCancel += OnCancelEnrollment;
        _enrollmentControl.OnCaptured += OnFingerprintCaptured;
        _enrollmentControl.OnDelete +=OnDeleteEnrollment;
        _enrollmentControl.OnEnroll += OnFinishEnroll;
        _enrollmentControl.OnStartEnroll += OnStartEnroll;
        enrollmentHost.Child = _enrollmentControl;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Asks the control to cancel; OnCancelEnrollment then clears CanCancelEnrollment. The command
    /// keeps running for 100 ms after the request.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanCancelEnrollment))]
    public async Task CancelEnrollmentAsync()
    {
        _enrollmentControl?.Cancel();
        await Task.Delay(TimeSpan.FromMilliseconds(100));
    }

    [RelayCommand(CanExecute = nameof(IsEnrollmentComplete))]
    private async Task CompleteEnrollmentAsync()
    {
        // The flag is cleared before the save so the command is disabled while it runs; Fmds
        // itself is passed along and not emptied here.
        IsEnrollmentComplete = false;
        await Employee.CompleteEnrollmentAsync(Fmds);
    }

    /// <summary>
    /// Marks a finger as in progress: cancel is enabled and completion stays disabled until that
    /// finger finishes or is cancelled.
    /// </summary>
    private void OnStartEnroll(EnrollmentControl enrollmentControl, Constants.ResultCode result, int fingerPosition)
    {
        if (null != enrollmentControl.Reader)
        {
            Status.Add($"OnStartEnroll: finger {fingerPosition}");
            Log.Information("OnStartEnroll:  " + enrollmentControl.Reader.Description.Name + ", finger " + fingerPosition);
        }
        else
        {
            Status.Add($"OnStartEnroll:  No Reader Connected, finger {fingerPosition}");
            Log.Information("OnStartEnroll:  No Reader Connected, finger " + fingerPosition);
        }

        CanCancelEnrollment = true;
        IsEnrollmentComplete = false;
    }

    private void OnCancelEnrollment(EnrollmentControl enrollmentControl, Constants.ResultCode result, int fingerPosition)
    {
        if (null != enrollmentControl.Reader)
        {
            Status.Add($"OnCancel:  finger {fingerPosition}");
            Log.Information("OnCancel:  " + enrollmentControl.Reader.Description.Name + ", finger " + fingerPosition);
        }
        else
        {
            Status.Add("OnCancel:  No Reader Connected, finger " + fingerPosition);
            Log.Information("OnCancel:  No Reader Connected, finger " + fingerPosition);
        }
        // After a cancel, completion becomes available again if earlier fingers are still stored.
        CanCancelEnrollment = false;
        IsEnrollmentComplete = Fmds.Count > 0;
    }

    /// <summary>
    /// On a failed capture the reader is disposed and detached from the control, so GetReaders and
    /// StartEnrollment must run again. On success every returned view is rendered into
    /// CurrentFingerPrint.
    /// </summary>
    private void OnFingerprintCaptured(EnrollmentControl enrollmentControl, CaptureResult captureResult, int fingerPosition)
    {
        if (null != enrollmentControl.Reader)
        {
            Status.Add($"OnCaptured:  finger {fingerPosition}, quality {captureResult.Quality}");
            Log.Information("OnCaptured:  " + enrollmentControl.Reader.Description.Name + ", finger " + fingerPosition + ", quality " + captureResult.Quality);
        }
        else
        {
            Status.Add("OnCaptured:  No Reader Connected, finger " + fingerPosition);
            Log.Information("OnCaptured:  No Reader Connected, finger " + fingerPosition);
        }

        if (Constants.ResultCode.DP_SUCCESS != captureResult.ResultCode)
        {

            if (null != CurrentReader)
            {
                CurrentReader.Dispose();
                CurrentReader = null;

            }
            // Detaching keeps the control from using the reader that was just disposed.
            enrollmentControl.Reader = null;
            CanCancelEnrollment = false;

            MessageBox.Show("Error:  " + captureResult.ResultCode);
            Log.Error("Error:  " + captureResult.ResultCode);
            return;
        }

        // Loop through the list of the finger print views and get the fingerprint bitmap
        if (null != captureResult.Data)
        {
            // Each view overwrites CurrentFingerPrint, so when there are several views the last
            // one is shown.
            foreach (var fiv in captureResult.Data.Views)
            {
                // The GDI+ bitmap is disposed after conversion; the PNG copy lives on inside the
                // BitmapImage.
                using var bitmap = CreateBitmap(fiv.RawImage, fiv.Width, fiv.Height);

                // Convert the bitmap to BitmapImage and assign it to the CurrentFingerPrint property
                CurrentFingerPrint = ConvertBitmapToBitmapImage(bitmap);
            }
        }
    }

    /// <summary>
    /// Removing a position that was never stored does nothing, and completion still follows the
    /// remaining count.
    /// </summary>
    private void OnDeleteEnrollment(EnrollmentControl enrollmentControl, Constants.ResultCode result, int fingerPosition)
    {
        if (null != enrollmentControl.Reader)
        {
            Status.Add($"OnDelete:  finger {fingerPosition}");
            Log.Information("OnDelete:  " + enrollmentControl.Reader.Description.Name + ", finger " + fingerPosition);

            Status.Add("Enrolled Finger Mask: " + enrollmentControl.EnrolledFingerMask);
            Log.Information("Enrolled Finger Mask: " + enrollmentControl.EnrolledFingerMask);
            Status.Add("Disabled Finger Mask: " + enrollmentControl.DisabledFingerMask);
            Log.Information("Disabled Finger Mask: " + enrollmentControl.DisabledFingerMask);
        }
        else
        {
            Status.Add("OnDelete:  No Reader Connected, finger " + fingerPosition);
            Log.Information("OnDelete:  No Reader Connected, finger " + fingerPosition);
        }

        Fmds.Remove(fingerPosition);
        IsEnrollmentComplete = Fmds.Count > 0;
    }

    /// <summary>
    /// Stores the finished template and ends the in-progress state. A null result or null data
    /// leaves Fmds unchanged, but cancel is still disabled.
    /// </summary>
    private void OnFinishEnroll(EnrollmentControl enrollmentControl, DataResult<Fmd> result, int fingerPosition)
    {
        if (null != enrollmentControl.Reader)
        {
            Status.Add($"OnEnroll:  finger {fingerPosition}");
            Log.Information("OnEnroll:  " + enrollmentControl.Reader.Description.Name + ", finger " + fingerPosition);

            Status.Add("Enrolled Finger Mask: " + enrollmentControl.EnrolledFingerMask);
            Log.Information("Enrolled Finger Mask: " + enrollmentControl.EnrolledFingerMask);
            Status.Add("Disabled Finger Mask: " + enrollmentControl.DisabledFingerMask);
            Log.Information("Disabled Finger Mask: " + enrollmentControl.DisabledFingerMask);
        } else
        {
            Status.Add("OnEnroll:  No Reader Connected, finger " + fingerPosition);
            Log.Information("OnEnroll:  No Reader Connected, finger " + fingerPosition);
        }
        if (null != result && null != result.Data)
        {
            // A second finish for the same position without a delete in between throws here,
            // because Add rejects duplicate keys.
            Fmds.Add(fingerPosition, result.Data);
            IsEnrollmentComplete = Fmds.Count > 0;
        }
        CanCancelEnrollment = false;
    }

}
