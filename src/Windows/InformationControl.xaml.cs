namespace Unosquare.FFME.Windows;

using Interfaces;
using System.Windows.Controls;
using System.Windows;
using ViewModels;

public sealed partial class InformationControl : UserControl, IInformationControl
{
    public InformationControl()
    {
        InitializeComponent();
        // While loaded, this panel is registered so MediaManager.InfoVisibility can show, hide and
        // read it, and its model follows the manager; both are let go when it is unloaded.
        Loaded += (_, _) =>
        {
            DataContext = new InformationModel();
            IInformationControl.Attach(this);
        };
        Unloaded += (_, _) =>
        {
            ((InformationModel)DataContext).Dispose();
            IInformationControl.Detach(this);
        };
    }

    /// <summary>
    /// Forwards to the WPF Visibility property, so changes apply to the control itself.
    /// </summary>
    Visibility IInformationControl.Visibility
    {
        get => Visibility;
        set => Visibility = value;
    }
}
