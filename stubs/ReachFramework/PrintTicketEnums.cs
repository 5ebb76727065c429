// Stand-in for the print ticket enums of ReachFramework (namespace System.Printing, Windows Desktop),
// so that the report template settings load in the tests on Linux. Only the values the program and
// its settings name.
namespace System.Printing
{
    public enum PageOrientation
    {
        Unknown,
        Landscape,
        Portrait
    }

    public enum OutputColor
    {
        Unknown
    }

    public enum PageBorderless
    {
        Unknown
    }

    public enum Stapling
    {
        Unknown
    }

    public enum PageMediaSizeName
    {
        Unknown,
        NorthAmericaLetter = 52
    }
}
