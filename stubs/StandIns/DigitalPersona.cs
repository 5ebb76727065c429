// Stand-in for the DigitalPersona U.are.U SDK (DPUruNet, DPCtlUruNet), a fingerprint device's library
// that the package registry here does not serve. There is one stand-in reader and no real capture: no
// event of its two controls is ever raised.
using System.ComponentModel;
using System.Xml.Linq;

namespace DPUruNet
{
    public static class Constants
    {
        public enum CapturePriority
        {
            DP_PRIORITY_COOPERATIVE = 2
        }

        public enum ResultCode : uint
        {
            DP_SUCCESS = 0
        }
    }

    /// <summary>A fingerprint template.</summary>
    public class Fmd
    {
        private Fmd(byte[] bytes) => Bytes = bytes;

        private byte[] Bytes { get; }

        public static string SerializeXml(Fmd fmd) => new XElement("Fmd", Convert.ToBase64String(fmd.Bytes)).ToString();

        public static Fmd DeserializeXml(string xml) => new(Convert.FromBase64String(XElement.Parse(xml).Value));
    }

    public class Fiv
    {
        public byte[] RawImage { get; set; } = Array.Empty<byte>();

        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class Fid
    {
        public Fiv[] Views { get; set; } = Array.Empty<Fiv>();
    }

    public class CaptureResult
    {
        public Constants.ResultCode ResultCode { get; set; }

        public int Quality { get; set; }

        public Fid? Data { get; set; }
    }

    public class DataResult<T>
    {
        public Constants.ResultCode ResultCode { get; set; }

        public T? Data { get; set; }
    }

    public class IdentifyResult
    {
        public Constants.ResultCode ResultCode { get; set; }

        public int[][]? Indexes { get; set; }
    }

    public class ReaderId
    {
        public string ProductName { get; set; } = string.Empty;
    }

    public class ReaderDescription
    {
        public string Name { get; set; } = string.Empty;

        public ReaderId Id { get; } = new();
    }

    public class Reader : IDisposable
    {
        public ReaderDescription Description { get; } = new();

        public void Dispose()
        {
        }
    }

    public class ReaderCollection : List<Reader>
    {
        /// <summary>The one stand-in reader.</summary>
        public static ReaderCollection GetReaders() =>
            new() { new Reader { Description = { Name = "Stand-in reader", Id = { ProductName = "U.are.U stand-in" } } } };
    }
}

namespace DPCtlUruNet
{
    using DPUruNet;

    public class IdentificationControl : System.Windows.Forms.Control
    {
        public delegate void FinishIdentification(IdentificationControl control, IdentifyResult result);

        /// <summary>
        /// The fingerprint templates, threshold score and capture priority are ignored, whereas the
        /// SDK's control matches each capture against those templates.
        /// </summary>
        public IdentificationControl(Reader reader, IEnumerable<Fmd> fmds, int thresholdScore, int maximumResult, Constants.CapturePriority priority)
        {
            Reader = reader;
            MaximumResult = maximumResult;
        }

        public event FinishIdentification? OnIdentify;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Reader Reader { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MaximumResult { get; set; }

        /// <summary>
        /// Returns true without touching the reader, so no identification ever starts, whereas the
        /// SDK's control begins capturing here.
        /// </summary>
        public bool StartIdentification() => true;

        public void StopIdentification()
        {
        }
    }

    public class EnrollmentControl : System.Windows.Forms.Control
    {
        public delegate void FingerEvent(EnrollmentControl control, Constants.ResultCode result, int fingerPosition);

        public delegate void CaptureEvent(EnrollmentControl control, CaptureResult result, int fingerPosition);

        public delegate void EnrollEvent(EnrollmentControl control, DataResult<Fmd> result, int fingerPosition);

        public EnrollmentControl(Reader? reader, Constants.CapturePriority priority) => Reader = reader;

        public event FingerEvent? OnStartEnroll;

        public event FingerEvent? OnCancel;

        public event FingerEvent? OnDelete;

        public event CaptureEvent? OnCaptured;

        public event EnrollEvent? OnEnroll;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Reader? Reader { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int EnrolledFingerMask { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int DisabledFingerMask { get; set; }

        public void Cancel()
        {
        }
    }
}
