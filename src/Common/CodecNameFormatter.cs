namespace Unosquare.FFME.Common;

using System;
using System.Globalization;

/// <summary>
/// Converts a video codec Name to a friendly string.
/// </summary>
public sealed class CodecNameFormatter : AbstractConverter<CodecNameFormatter>
{
    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Like the pixel format converter, a media element is reduced to its video stream.
        StreamInfo streamInfo = value switch
        {
            StreamInfo si => si,
            MediaElement m => m.VideoStream,
            _ => null,
        };

        if (streamInfo == null)
            return string.Empty;

        // The profile is added only when present, for example "h264 (High)".
        return !string.IsNullOrEmpty(streamInfo.CodecProfile)
            ? streamInfo.CodecName + " (" + streamInfo.CodecProfile + ")"
            : streamInfo.CodecName;
    }

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
