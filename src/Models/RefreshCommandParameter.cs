/*
 * Bundles a reader-selection view and an untyped host object into one parameter.
 */
using DraveLia.MyProjectName.Uare;

namespace DraveLia.MyProjectName.Models;

public class RefreshCommandParameter
{
    public SelectFingerprintReaderView FingerprintReaderView { get; set; }
    public object IdentificationHost { get; set; }
}
