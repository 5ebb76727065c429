/*
 * Prints WPF visuals and FastReport reports. One path finds a named element in a visual tree and
 * passes it to PrintDialog.PrintVisual. The other path loads or creates a template under the
 * Report folder beside the executable, registers data and prepares the report. It then exports
 * each page to an image in Report/PrintData and either prints those images as drawings or previews
 * them. PrintImage prints image files through System.Drawing on the printer chosen in a dialog,
 * and records that printer in DefaultPrinterName.
 */
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FastReport;
using FastReport.Export.Image;
using DraveLia.MyProjectName.FastReport;
using Serilog;
using PrintDialog = System.Windows.Controls.PrintDialog;

namespace Extensions.Print.FastReportExtensions;

public static class FastReportExtension
{
    /// <summary>
    /// PrintReportImage indexes this array with (int)imageFormat. The suffix at each position
    /// therefore belongs to the ImageExportFormat whose numeric value equals that position, so
    /// reordering the entries changes the extension every format gets.
    /// </summary>
    public static string[] FileSuffixes = new[]
    {
        ".bmp", ".png", ".jpg", ".gif", ".tif", ".emf"
    };

    /// <summary>
    /// Only PrintImage writes this property; it stores the full name of the print queue picked in
    /// its dialog.
    /// </summary>
    public static string DefaultPrinterName { get; set; } = string.Empty;

    /// <summary>
    /// Does a depth-first search of the visual tree below sourceObject. A child counts as a match
    /// only if it is a TTarget and its Name equals targetElementName. That name also becomes the
    /// print job description. Children are always passed to the recursive call as DependencyObject.
    /// </summary>
    public static void PrintReport<TSource, TTarget>(this PrintDialog printDialog, TSource sourceObject,
        string targetElementName)
        where TSource : DependencyObject
        where TTarget : FrameworkElement
    {
        var count = VisualTreeHelper.GetChildrenCount(sourceObject);
        for (var i = 0; i < count; i++)
        {
            // 取出子 UI 元素  
            var child = VisualTreeHelper.GetChild(sourceObject, i);
            if (child is TTarget targetElement)
            {
                // Elements of the right type but a different Name fall through to the recursive
                // search of their own children.
                if (targetElement.Name == targetElementName)
                {
                    // 匹配 XAML 元素的 Name 属性值  
                    printDialog.PrintVisual(targetElement, targetElementName);
                    return;
                }
            }

            // 未找到，则递归查找  
            PrintReport<DependencyObject, TTarget>(printDialog, child, targetElementName);
        }
    }


    /// <summary>
    /// The dialog is never shown. Without a callback, printing goes to the dialog's default
    /// settings; the callback can change those settings first. A failure anywhere in the search or
    /// the print is logged and not rethrown.
    /// </summary>
    public static void PrintReport<TSource, TTarget>(this TSource sourceObject, string targetElementName,
        Action<PrintDialog>? onPrintDefaultSettings = default)
        where TSource : DependencyObject where TTarget : FrameworkElement
    {
        var printDialog = new PrintDialog();
        if (onPrintDefaultSettings != null) onPrintDefaultSettings(printDialog);
        try
        {
            printDialog.PrintReport<TSource, TTarget>(sourceObject, targetElementName);
        }
        catch (Exception ex)
        {
            Log.Error($"打印失败 sourceObject: {ex.Message}");
        }
    }

    /// <summary>
    /// Prints only when the user confirms the dialog; cancelling or closing it prints nothing. All
    /// work runs synchronously before the already completed task is awaited.
    /// </summary>
    public static async Task PrintVisual(this Visual visual)
    {
        var printDialog = new PrintDialog();
        if (printDialog.ShowDialog() == true)
            // 判断用户是否按了"打印"按钮...  
        {
            try
            {
                printDialog.PrintVisual(visual, "visual");
            }
            catch (Exception ex)
            {
                Log.Error($"打印失败 visual: {ex.Message}");
            }
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// The template path is BaseDirectory/Report/templetFileName. If the file is missing, data is
    /// registered, the source is enabled and a new template is saved there, so later calls take the
    /// load branch. If the file exists, it is loaded and the data is registered and prepared. When
    /// registerDataAction is given, it replaces the built-in registration in both branches, and no
    /// Prepare is called.
    /// </summary>
    public static Report CreateReport(this IEnumerable registerData, string registerDataName, string templetFileName,
        Action<Report>? registerDataAction = default, int maxNestingLevel = 1)
    {
        var templetPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Report"),
            templetFileName);
        var report = new Report();
        if (!File.Exists(templetPath))
        {
            if (registerDataAction != null)
            {
                registerDataAction(report);
            }
            else
            {
                report.RegisterData(registerData, registerDataName, maxNestingLevel);
                report.GetDataSource(registerDataName).Enabled = true;
            }

            // Reloads the report from the file it just wrote; this branch ends without a Prepare.
            report.Save(templetPath);
            report.Load(templetPath);
        }
        else
        {
            report.Load(templetPath);
            if (registerDataAction != null)
            {
                registerDataAction(report);
            }
            else
            {
                report.RegisterData(registerData, registerDataName, maxNestingLevel);
                report.Prepare();
            }
        }

        return report;
    }

    /// <summary>
    ///     合并报表
    /// </summary>
    /// <param name="report"></param>
    /// <param name="registerData"></param>
    /// <param name="registerDataName"></param>
    /// <param name="templetFileName"></param>
    /// <returns></returns>
    public static Report MergeReport(this Report report, IEnumerable registerData, string registerDataName,
        string templetFileName)
    {
        // If the template file does not exist, the report comes back unchanged.
        var templetPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Report"),
            templetFileName);
        if (File.Exists(templetPath))
        {
            // A report that CreateReport has prepared keeps its pages; only an unprepared one is prepared here.
            if (report.PreparedPages == null || report.PreparedPages.Count == 0) report.Prepare(true);
            // Load resets the dictionary, so the data is registered after it.
            report.Load(templetPath);
            report.RegisterData(registerData, registerDataName);
            report.GetDataSource(registerDataName).Enabled = true;
            // Prepare(true) appends the new template's pages to the pages already prepared, so the
            // returned report holds both sets.
            report.Prepare(true);
        }

        return report;
    }

    /// <summary>
    ///     注册数据
    /// </summary>
    /// <param name="report"></param>
    /// <param name="complexName"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static Report SetReportParameterValue(this Report report, string complexName, object value)
    {
        // Returns the same report so calls can be chained.
        report.SetParameterValue(complexName, value);
        return report;
    }

    /// <summary>
    ///     生成图片打印
    /// </summary>
    /// <param name="report"></param>
    /// <param name="imageFormat"></param>
    /// <param name="resolution"></param>
    /// <param name="printKind"></param>
    /// <returns></returns>
    public static Report PrintReportImage(this Report report, ImageExportFormat imageFormat = ImageExportFormat.Jpeg,
        int resolution = 360, PrintKind printKind = PrintKind.Print, Action<PrintDialog>? onPrintDefaultSettings = default)
    {
        // Images go to BaseDirectory/Report/PrintData under a new GUID name. For example,
        // exporting as Png uses the suffix at index (int)ImageExportFormat.Png.
        var printFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Report", "PrintData");
        var printFilePathName = Path.Combine(printFilePath, Guid.NewGuid() + FileSuffixes[(int)imageFormat]);
        // Prepares again without append, rebuilding the pages from the current template and data
        // before export.
        report.Prepare();
        if (!Directory.Exists(printFilePath)) Directory.CreateDirectory(printFilePath);
        // SeparateFiles writes one image per page; the paths are then read from GeneratedFiles.
        var imageExport = new ImageExport
        {
            ImageFormat = imageFormat,
            Resolution = resolution,
            SeparateFiles = true
        };
        report.Export(imageExport, printFilePathName);
        if (printKind == PrintKind.Print)
            DirectPrint(imageExport.GeneratedFiles, onPrintDefaultSettings);
        else
            imageExport.GeneratedFiles.PreviewImages();
        return report;
    }

    /// <summary>
    /// 直接打印图片
    /// </summary>
    /// <param name="printFiles"></param>
    private static void DirectPrint(List<string> printFiles, Action<PrintDialog>? onPrintDefaultSettings = default)
    {
        // The dialog is not shown. Every image prints as its own job on the dialog's default queue
        // unless the callback changes it.
        var printDialog = new PrintDialog();
        if (onPrintDefaultSettings != null) onPrintDefaultSettings(printDialog);

        // 打印文档  
        foreach (var f in printFiles)
        {
            BitmapImage src;
            try
            {
                // 加载图像  
                src = new BitmapImage();
                src.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not held open
                // afterwards. Freeze then makes the image read-only.
                src.CacheOption = BitmapCacheOption.OnLoad;
                src.UriSource = new Uri(f);
                src.EndInit();
                src.Freeze();
            }
            catch (Exception ex)
            {
                Log.Error($@"无法加载图像 {f}: {ex.Message}");
                // An image that fails to load is logged and skipped; the remaining files still
                // print.
                continue; // 跳过此文件  
            }

            var visual = new DrawingVisual();

            using (var drawingContext = visual.RenderOpen())
            {
                // The image is drawn at its Width and Height in device-independent units, from the
                // top-left corner.
                drawingContext.DrawImage(src, new Rect(0, 0, src.Width, src.Height));
            }

            try
            {
                // 打印图像   
                printDialog.PrintVisual(visual, Path.GetFileName(f));
            }
            catch (Exception ex)
            {
                Log.Error($@"打印失败 {f}: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Shows one dialog for the whole list and stops if it is not confirmed. Each file then gets
    /// its own PrintDocument using the chosen printer and orientation, with all margins set to
    /// zero. PrintPage draws the bitmap at the origin and sets HasMorePages to false, so each file
    /// prints as exactly one page.
    /// </summary>
    public static void PrintImage(List<string> printFiles)
    {
        var printDialog = new PrintDialog();
        if (printDialog.ShowDialog() != true) return;
        foreach (var printFile in printFiles)
        {
            using var printDoc = new System.Drawing.Printing.PrintDocument();
            DefaultPrinterName = printDialog.PrintQueue.FullName;
            printDoc.DefaultPageSettings.Landscape = printDialog.PrintTicket.PageOrientation == System.Printing.PageOrientation.Landscape;//设置打印方向
            printDoc.PrinterSettings.PrinterName = DefaultPrinterName;
            printDoc.DefaultPageSettings.Margins.Top = 0;
            printDoc.DefaultPageSettings.Margins.Bottom = 0;
            printDoc.DefaultPageSettings.Margins.Left = 0;
            printDoc.DefaultPageSettings.Margins.Right = 0;
            // Print raises PrintPage during the call, so the bitmap is still undisposed when the
            // handler draws it. Disposal happens at the end of each loop pass.
            using var imgToPrint = new System.Drawing.Bitmap(printFile);
            printDoc.PrintPage += delegate(object sender, System.Drawing.Printing.PrintPageEventArgs e)
            {
                if (e.Graphics is { } graphics)
                {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(imgToPrint, 0, 0);
                    e.HasMorePages = false;
                }
            };

            printDoc.Print();
        }
    }
}
