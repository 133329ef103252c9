/*
 * Turns a bound audio stream into one display line such as "#1 - eng (aac, channels:2)"; any value
 * that is not stream info gets a fixed error text.
 */
namespace Unosquare.FFME.Common;

using System;
using System.Globalization;

/// <summary>
/// Converts an audio stream into a formatted string
/// showing ID - Language - Codec - Channel.
/// </summary>
public sealed class AudioStreamToStringConverter : AbstractConverter<AudioStreamToStringConverter>
{
    /// <inheritdoc />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();

    /// <inheritdoc />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not StreamInfo info)
            return "Invalid stream info";

        return $"#{info.StreamId} - {StreamName(info)} ({info.CodecName}, channels:{info.Channels})";
    }

    /// <summary>
    /// Only an exactly empty language counts as missing, so a null language passes through and
    /// prints as nothing.
    /// </summary>
    internal static string StreamName(StreamInfo info) =>
        info is null || info.Language == string.Empty
            ? "Unknown"
            : info.Language;
}
