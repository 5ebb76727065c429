// Stand-in for FastReport, a report renderer that the package registry here does not serve. A Report
// keeps the names of its registered data sources, its parameters and template file (Save and Load); it
// renders nothing, and Export writes one blank page image per prepared page.
using System.Collections;
using System.IO;
using System.Xml.Linq;
using FastReport.Data;
using FastReport.Export;

namespace FastReport
{
    public class Report : IDisposable
    {
        private readonly Dictionary<string, DataSourceBase> _dataSources = new();

        private readonly Dictionary<string, object?> _parameters = new();

        /// <summary>As in FastReport, null until the first Prepare.</summary>
        public Preview.PreparedPages? PreparedPages { get; private set; }

        public void RegisterData(IEnumerable data, string name) => RegisterData(data, name, 1);

        public void RegisterData(IEnumerable data, string name, int maxNestingLevel) =>
            _dataSources[name] = new DataSourceBase(name);

        public DataSourceBase? GetDataSource(string alias) =>
            _dataSources.TryGetValue(alias, out var dataSource) ? dataSource : null;

        public void SetParameterValue(string complexName, object value) => _parameters[complexName] = value;

        /// <summary>Writes the template: the names of the data sources and whether each is enabled.</summary>
        public void Save(string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName))!);
            new XElement("Report", _dataSources.Values.Select(d =>
                new XElement("DataSource", new XAttribute("Name", d.Name), new XAttribute("Enabled", d.Enabled)))).Save(fileName);
        }

        /// <summary>Reads a template written by Save; a data source it names is enabled as the file says.</summary>
        public void Load(string fileName)
        {
            foreach (var element in XElement.Load(fileName).Elements("DataSource"))
            {
                var name = (string)element.Attribute("Name")!;
                if (!_dataSources.TryGetValue(name, out var dataSource))
                    _dataSources[name] = dataSource = new DataSourceBase(name);
                dataSource.Enabled = (bool)element.Attribute("Enabled")!;
            }
        }

        public bool Prepare() => Prepare(false);

        /// <summary>Each prepare adds one page, or starts again from one when append is false.</summary>
        public bool Prepare(bool append)
        {
            if (PreparedPages == null || !append) PreparedPages = new Preview.PreparedPages();
            PreparedPages.Count++;
            return true;
        }

        public void Export(ExportBase export, string fileName) => export.Export(this, fileName);

        public void Dispose()
        {
        }
    }
}

namespace FastReport.Data
{
    public class DataSourceBase
    {
        public DataSourceBase(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Enabled { get; set; }
    }
}

namespace FastReport.Preview
{
    public class PreparedPages
    {
        public int Count { get; internal set; }
    }
}

namespace FastReport.Export
{
    public abstract class ExportBase
    {
        public List<string> GeneratedFiles { get; } = new();

        public abstract void Export(Report report, string fileName);
    }
}

namespace FastReport.Export.Image
{
    /// <summary>The order is that of the program's FileSuffixes, which it indexes.</summary>
    public enum ImageExportFormat
    {
        Bmp,
        Png,
        Jpeg,
        Gif,
        Tiff,
        Metafile
    }

    public class ImageExport : ExportBase
    {
        public ImageExportFormat ImageFormat { get; set; }

        public int Resolution { get; set; } = 96;

        public bool SeparateFiles { get; set; }

        /// <summary>Writes a blank page (a bitmap a tenth of Letter size) for each prepared page.</summary>
        public override void Export(Report report, string fileName)
        {
            GeneratedFiles.Clear();
            var pages = Math.Max(1, report.PreparedPages?.Count ?? 0);
            for (var page = 0; page < pages; page++)
            {
                var path = page == 0 || !SeparateFiles
                    ? fileName
                    : Path.Combine(Path.GetDirectoryName(fileName)!, $"{Path.GetFileNameWithoutExtension(fileName)}.{page + 1}{Path.GetExtension(fileName)}");
                File.WriteAllBytes(path, BlankBitmap(Resolution * 17 / 2 / 10, Resolution * 11 / 10));
                GeneratedFiles.Add(path);
                if (!SeparateFiles) break;
            }
        }

        private static byte[] BlankBitmap(int width, int height)
        {
            var stride = (width * 3 + 3) & ~3;
            var bytes = new byte[54 + stride * height];
            void Put(int offset, int value) => BitConverter.GetBytes(value).CopyTo(bytes, offset);
            bytes[0] = (byte)'B';
            bytes[1] = (byte)'M';
            Put(2, bytes.Length);
            Put(10, 54);
            Put(14, 40);
            Put(18, width);
            Put(22, height);
            BitConverter.GetBytes((short)1).CopyTo(bytes, 26);
            BitConverter.GetBytes((short)24).CopyTo(bytes, 28);
            Put(34, stride * height);
            Array.Fill(bytes, (byte)0xFF, 54, stride * height);
            return bytes;
        }
    }
}

namespace FastReport.Export.OoXML
{
    /// <summary>The program imports this namespace and uses nothing from it.</summary>
    internal class Excel2007Export
    {
    }
}

namespace FastReport.Utils
{
    /// <summary>The program imports this namespace and uses nothing from it.</summary>
    internal class Config
    {
    }
}
