namespace Unosquare.FFME.Interfaces;

using System.Collections.Generic;
using System.Windows;

/// <summary>
/// Represents a Information control.
/// </summary>
public interface IInformationControl
{
    /// <summary>
    /// Shared static list across all implementers; Attach does not check for duplicates, so
    /// attaching twice needs two detaches.
    /// </summary>
    internal static readonly List<IInformationControl> AllControls = [];

    /// <summary>
    /// Gets or sets the visibility.
    /// </summary>
    Visibility Visibility { get; set; }

    /// <summary>
    /// Attaches the control.
    /// </summary>
    /// <param name="control">The control.</param>
    public static void Attach(IInformationControl control) => AllControls.Add(control);

    /// <summary>
    /// Detaches the control.
    /// </summary>
    /// <param name="control">The control.</param>
    public static void Detach(IInformationControl control) => AllControls.Remove(control);
}
