/*
 * Builds a pixel-format label from a stream, or from a media element's video stream, such as
 * "yuv420p (tv, progressive)": the lower-case format name, then an optional parenthesized list of
 * color range and field order. Values that resolve to no stream give an empty string.
 */
namespace Unosquare.FFME.Common;

using FFmpeg.AutoGen;
using System;
using System.Globalization;

/// <summary>
/// Converts a video format (uint32) to a friendly string.
/// </summary>
public sealed class PixelFormatFormatter : AbstractConverter<PixelFormatFormatter>
{
    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return string.Empty;

        StreamInfo streamInfo = value switch
        {
            StreamInfo si => si,
            MediaElement m => m.VideoStream,
            _ => null,
        };

        if (streamInfo == null)
            return string.Empty;

        var sInterlaced = string.Empty;

        // Only these five field orders produce a tag; any other value leaves it empty and adds
        // nothing to the list.
        if (streamInfo.FieldOrder == AVFieldOrder.AV_FIELD_PROGRESSIVE)
            sInterlaced = "progressive";
        else if (streamInfo.FieldOrder == AVFieldOrder.AV_FIELD_TT)
            sInterlaced = "tt";
        else if (streamInfo.FieldOrder == AVFieldOrder.AV_FIELD_BB)
            sInterlaced = "bb";
        else if (streamInfo.FieldOrder == AVFieldOrder.AV_FIELD_TB)
            sInterlaced = "tb";
        else if (streamInfo.FieldOrder == AVFieldOrder.AV_FIELD_BT)
            sInterlaced = "bt";

        var sColorRangeName = streamInfo.ColorRangeName ?? string.Empty;
        // The enum name loses its prefix, so AV_PIX_FMT_YUV420P becomes yuv420p.
        var sPixFmt = streamInfo.PixelFormat.ToString().Replace("AV_PIX_FMT_", string.Empty).ToLower();
        var sPostfix = string.Empty;

        // A range named "unknown" is handled like a missing one.
        if (sColorRangeName != string.Empty && sColorRangeName != "unknown")
            sPostfix += sColorRangeName + ", ";

        if (sInterlaced != string.Empty)
            sPostfix += sInterlaced + ", ";

        // Each part ends in ", ", so the last two characters are cut: "tv, progressive, " becomes
        // "tv, progressive".
        if (sPostfix.Length > 0)
            sPixFmt = sPixFmt + " (" + sPostfix[..^2] + ")";

        return sPixFmt;
    }

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
