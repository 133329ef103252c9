/*
 * Lists a program's streams one per line, each as "    #0:index[id] type" plus the language in
 * parentheses when one is set; any value that is not a program gets a fixed error text.
 */
namespace Unosquare.FFME.Common;

using System;
using System.Globalization;
using System.Text;

/// <summary>
/// Converts a program (generally a program description)
/// into a formatted string.
/// </summary>
public sealed class ProgramInfoToStringStreamsInfoConverter : AbstractConverter<ProgramInfoToStringStreamsInfoConverter>
{
    /// <inheritdoc />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();

    /// <inheritdoc />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not ProgramInfo info)
            return "Invalid program info";

        // Reserves 128 characters per stream to start with; a program with no streams yields an
        // empty string.
        var result = new StringBuilder(128 * info.Streams.Count);
        for (var streamIndex = 0; streamIndex < info.Streams.Count; streamIndex++)
        {
            var stream = info.Streams[streamIndex];

            _ = result.Append($"    #0:{stream.StreamIndex}[{stream.StreamId}] {stream.CodecTypeName}");

            // Null, empty or whitespace languages are left out, parentheses included.
            if (!string.IsNullOrWhiteSpace(stream.Language))
            {
                _ = result.Append(' ');
                _ = result.Append('(');
                _ = result.Append(stream.Language);
                _ = result.Append(')');
            }

            // A break goes only between entries, so three streams give three lines joined by two
            // breaks and no trailing newline.
            if (streamIndex + 1 < info.Streams.Count)
                _ = result.AppendLine();
        }

        return result.ToString();
    }
}
