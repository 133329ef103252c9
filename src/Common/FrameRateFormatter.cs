namespace Unosquare.FFME.Common;

using System;
using System.Globalization;

/// <summary>
/// Converts a frame rate to a formatted string.
/// </summary>
public sealed class FrameRateFormatter : AbstractConverter<FrameRateFormatter>
{
    private const int Digits = 1;

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed double is accepted; float or integer values give empty text.
        if (value is not double frameRate)
        {
            return string.Empty;
        }

        // Rounded to one decimal, so 29.97 becomes "30f" and 23.976 becomes "24f".
        return $"{Math.Round(frameRate, Digits)}f";
    }

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
