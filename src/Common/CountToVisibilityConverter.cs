namespace Unosquare.FFME.Common;

using System;
using System.Globalization;
using System.Windows;

/// <summary>
/// A visibility converter for collection to visibility.
/// </summary>
public sealed class CountToVisibilityConverter : AbstractConverter<CountToVisibilityConverter>
{
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>
    /// The value.
    /// </value>
    public int Value { get; set; } = 1;

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value != null
            ? (int)value >= Value ? Visibility.Visible : Visibility.Collapsed
            : Visibility.Collapsed;

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
