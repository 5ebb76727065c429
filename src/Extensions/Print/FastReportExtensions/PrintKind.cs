/*
 * Two-value enum that tells previewing output apart from printing it.
 */
using FastReport.Export.Image;
using FastReport.Export.OoXML;
using FastReport.Utils;
using FastReport;

using System.Drawing.Printing;


namespace Extensions.Print.FastReportExtensions;

public enum PrintKind
{
    Preview,
    Print
}
