namespace Unosquare.FFME.Common;

using FFmpeg.AutoGen;
using System;
using System.Globalization;

/// <summary>
/// Converts an AVRational to a ratio (e.g. 16:9).
/// </summary>
public sealed class RatioFormatter : AbstractConverter<RatioFormatter>
{
    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return string.Empty;
        }

        // A non-null value that is not an AVRational throws an invalid cast exception here.
        var ratio = (AVRational)value;
        // Prints the raw numerator and denominator without reducing, so 32:18 stays 32:18.
        return $"{ratio.num}:{ratio.den}";
    }

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
