namespace Unosquare.FFME.Common;

using System;
using System.Windows.Data;

/// <summary>
/// A converter that uses generics to simplify data binding code.
/// </summary>
/// <typeparam name="T">The type of the ValueConverter class.</typeparam>
public abstract class AbstractConverter<T> : IValueConverter
    where T : AbstractConverter<T>, new()
{
    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    /// <value>The singleton.</value>
    public static T Instance { get; private set; } = new();

    /// <inheritdoc />
    public abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

    /// <inheritdoc />
    public abstract object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
}
