using System.Collections.Generic;
using System.Printing;
using FastReport.Export.Image;

namespace DraveLia.MyProjectName.FastReport
{
    /// <summary>
    /// The "FastReportOptions" section of FastReportOptions.json: the default printer, how reports
    /// are exported to images for printing, and the templates by their source name.
    /// </summary>
    public class FastReportOptions
    {
        public string PrintName { get; set; }

        public ImageExportFormat ImageExportFormat { get; set; } = ImageExportFormat.Jpeg;

        public int ImageResolution { get; set; } = 360;

        public Dictionary<string, FastReportTempletOptions> ReportTemplets { get; set; } = new();
    }

    /// <summary>
    /// One report template: its data source name, its file under Report, and the printer and print
    /// ticket settings it is printed with.
    /// </summary>
    public class FastReportTempletOptions
    {
        public string Source { get; set; }

        public string TempletFileName { get; set; }

        public string PrintName { get; set; }

        public PageOrientation? PageOrientation { get; set; }

        public OutputColor? OutputColor { get; set; }

        public PageBorderless? PageBorderless { get; set; }

        public Stapling? Stapling { get; set; }

        public PageMediaSizeName PageMediaSizeName { get; set; } = PageMediaSizeName.NorthAmericaLetter;
    }
}
