namespace Unosquare.FFME.Common;

using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Converts a timespan to a formatted HH:mm:ss string.
/// </summary>
/// <seealso cref="IValueConverter" />
public sealed class TimeSpanFormatter : AbstractConverter<TimeSpanFormatter>
{
    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value is shown as zero time rather than an empty field.
        if (value == null)
        {
            return "00:00:00";
        }

        // Custom hh:mm:ss keeps only hours of the day, so a duration of 25 hours is shown as
        // 01:00:00.
        return string.Format("{0:hh\\:mm\\:ss}", value);
    }

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
