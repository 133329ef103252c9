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
        DataContext = new InformationModel();
        // Registers this panel so MediaManager.InfoVisibility can show, hide and read it.
        IInformationControl.Attach(this);
    }

    ~InformationControl()
    {
        IInformationControl.Detach(this);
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
