namespace Unosquare.FFME.Common;

using System;
using System.Globalization;

/// <summary>
/// Encapsulates common methods to manipulate bit values.
/// </summary>
public sealed class BitFormatter : AbstractConverter<BitFormatter>
{
    /// <summary>
    /// Bytes in one Kilobit.
    /// </summary>
    public const double Kilobit = 1024;

    /// <summary>
    /// Bytes in one Megabit.
    /// </summary>
    public const double Megabit = Kilobit * Kilobit;

    /// <summary>
    /// Bytes in one Gigabit.
    /// </summary>
    public const double Gigabit = Megabit * Kilobit;

    /// <summary>
    /// Bytes in one Terabit.
    /// </summary>
    public const double Terabit = Gigabit * Kilobit;

    /// <summary>
    /// Specifies a unit of measure.
    /// </summary>
    public enum Units
    {
        /// <summary>
        /// Number of bits.
        /// </summary>
        Bits = 0,

        /// <summary>
        /// Number of Kilobits.
        /// </summary>
        Kilobits,

        /// <summary>
        /// Number of Megabits.
        /// </summary>
        Megabits,

        /// <summary>
        /// Number of Gigabits.
        /// </summary>
        Gigabits,

        /// <summary>
        /// Number of Terabits.
        /// </summary>
        Terabits,
    }

    /// <summary>
    /// Converts from the number of bytes to the highest appropriate unit.
    /// </summary>
    /// <param name="bytes">The bytes.</param>
    /// <param name="output">The output.</param>
    /// <param name="digits">The digits.</param>
    /// <returns>The units used for the conversion.</returns>
    public static Units ConvertToUnits(double bytes, out double output, int digits = 2)
    {
        // NaN would fail every comparison below, so it is reported as 0 bits directly.
        if (double.IsNaN(bytes))
        {
            output = 0;
            return Units.Bits;
        }

        Units result;
        // Thresholds are checked from largest down and use powers of 1024; 3,000,000 is at least
        // 1,048,576 but below 1,073,741,824, so it gives Megabits with output 2.86.
        if (bytes >= Terabit)
        {
            result = Units.Terabits;
            output = Math.Round(bytes / Terabit, digits);
        }
        else if (bytes >= Gigabit)
        {
            result = Units.Gigabits;
            output = Math.Round(bytes / Gigabit, digits);
        }
        else if (bytes >= Megabit)
        {
            result = Units.Megabits;
            output = Math.Round(bytes / Megabit, digits);
        }
        else if (bytes >= Kilobit)
        {
            result = Units.Kilobits;
            output = Math.Round(bytes / Kilobit, digits);
        }
        else
        {
            // Values below 1024, including zero and negatives, stay unscaled and are only rounded.
            result = Units.Bits;
            output = Math.Round(bytes, digits);
        }

        return result;
    }

    /// <summary>
    /// Converts from the number of bits to a specified unit.
    /// </summary>
    /// <param name="bytes">The bits.</param>
    /// <param name="units">The units.</param>
    /// <param name="digits">The digits.</param>
    /// <returns>The converted value.</returns>
    public static double ConvertToUnits(double bytes, Units units, int digits = 2)
    {
        // Unlike the overload above, the caller picks the unit, so 512 in Kilobits gives 0.5
        // rather than switching to Bits.
        if (double.IsNaN(bytes)) return 0;

        return units switch
        {
            Units.Bits => Math.Round(bytes, digits),
            Units.Kilobits => Math.Round(bytes / Kilobit, digits),
            Units.Megabits => Math.Round(bytes / Megabit, digits),
            Units.Gigabits => Math.Round(bytes / Gigabit, digits),
            Units.Terabits => Math.Round(bytes / Terabit, digits),
            _ => Math.Round(bytes, digits),
        };
    }

    /// <summary>
    /// Gets the suffix corresponding to the specified unit of measure.
    /// </summary>
    /// <param name="units">The units.</param>
    /// <returns>The unit in text format.</returns>
    public static string GetSuffix(Units units)
    {
        return units switch
        {
            Units.Bits => "bits/s",
            Units.Kilobits => "kbits/s",
            Units.Megabits => "Mbits/s",
            Units.Gigabits => "Gbits/s",
            Units.Terabits => "Tbits/s",
            _ => "/s",
        };
    }

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object Convert(object value, Type targetType, object format, CultureInfo culture)
    {
        var units = ConvertToUnits(System.Convert.ToDouble(value, CultureInfo.InvariantCulture), out var output, 2);

        // Plain bits are printed with no decimals and larger units with two, for example "2.86
        // Mbits/s".
        return GetSuffix(units) == "bits/s" ? $"{output:0} {GetSuffix(units)}" : $"{output:0.00} {GetSuffix(units)}";
    }

    /// <inheritdoc cref="Convert(object, Type, object, CultureInfo)" />
    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
