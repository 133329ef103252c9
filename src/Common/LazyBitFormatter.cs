namespace Unosquare.FFME.Common;

using System;
using System.Globalization;

/// <summary>
/// Encapsulates common methods to manipulate bit values.
/// </summary>
public sealed class LazyBitFormatter : AbstractConverter<LazyBitFormatter>
{
    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object Convert(object value, Type targetType, object format, CultureInfo culture)
    {
        double output;

        // A Units value passed as the binding parameter fixes the unit; anything else lets the
        // size of the value pick it.
        if (format is BitFormatter.Units units)
        {
            output = BitFormatter.ConvertToUnits(System.Convert.ToDouble(value, CultureInfo.InvariantCulture), units, 2);
        }
        else
        {
            _ = BitFormatter.ConvertToUnits(System.Convert.ToDouble(value, CultureInfo.InvariantCulture), out output);
        }

        // Returns only the number and leaves out the suffix, so the unit has to be shown some
        // other way.
        return output;
    }

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
