/*
 * Formats a program as "#id - name", adding " [Composed]" for composed programs; any value that is
 * not a program gets a fixed error text.
 */
namespace Unosquare.FFME.Common;

using System;
using System.Globalization;
using System.Text;

/// <summary>
/// Converts a program (generally a program description)
/// into a formatted string.
/// </summary>
public sealed class ProgramInfoToStringConverter : AbstractConverter<ProgramInfoToStringConverter>
{
    /// <inheritdoc />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();

    /// <inheritdoc />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not ProgramInfo info)
            return "Invalid program info";

        // 128 is only the starting capacity; longer names make the builder grow.
        var result = new StringBuilder(128);
        _ = result.Append('#');
        _ = result.Append(info.ProgramId);
        _ = result.Append(" - ");
        _ = result.Append(ProgramName(info));

        if (info.IsComposed)
            _ = result.Append(" [Composed]");

        return result.ToString();
    }

    /// <summary>
    /// The name is the metadata entry "service_name"; a null program, a missing entry or a blank
    /// value all give "No name".
    /// </summary>
    internal static string ProgramName(ProgramInfo info) =>
        info is null || !info.Metadata.TryGetValue("service_name", out var name) || string.IsNullOrWhiteSpace(name)
            ? "No name"
            : name;
}
