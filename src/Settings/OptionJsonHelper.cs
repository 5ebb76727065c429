using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.Core;
using System.IO;
using System.Text;
using System.Text.Json;

namespace DraveLia.MyProjectName.Settings;

/// <summary>
/// json文件操作的帮助类
/// </summary>
public static class OptionJsonHelper
{
    /// <summary>
    /// 不支持特殊字符
    /// </summary>
    static readonly JsonSerializerOptions _writeCamelCaseOptions =
        new JsonSerializerOptions
            {
            WriteIndented = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };

    /// <summary>
    /// Default for SaveFile: names are written as declared in the class, not camel-cased, and
    /// indented.
    /// </summary>
    static readonly JsonSerializerOptions _writePascalCaseOptions =
        new JsonSerializerOptions
            {
            WriteIndented = true
            };

    /// <summary>
    /// 保存option到json文件
    /// </summary>
    public static void SaveFile<T>(
        this T target, string filePath, JsonSerializerOptions options = default)
        where T : class
    {
        // Passing no options selects the PascalCase set.
        var content = JsonSerializer.Serialize(target, options ?? _writePascalCaseOptions);
        // Replaces any existing file; Encoding.UTF8 makes WriteAllText start it with a byte order
        // mark.
        File.WriteAllText(filePath, content, Encoding.UTF8);
    }
}

/// <summary>
/// Wraps an options object under its section name, so that the saved file reads back into the
/// same options: {"Option7Shifts": {...}}.
/// </summary>
public class OptionJsonHelper<T> : Dictionary<string, T>
{
    public OptionJsonHelper(T options)
    {
        this[typeof(T).Name] = options;
    }
}
