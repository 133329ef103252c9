// Opens a stream source given as format and address, for example:
//   Example "mpegts udp" localhost:1234
// and shows the information panel once it is open.
using System;
using System.Windows;
using Unosquare.FFME;
using Unosquare.FFME.Windows;

internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        var app = new Application();
        using var media = new MediaElement();
        var window = new Window
        {
            Title = "Media information",
            Content = new InformationControl { Visibility = Visibility.Collapsed },
        };

        var data = new MediaData { Format = args[0], Address = args[1] };
        window.Loaded += async (_, _) =>
        {
            if (!data.TryFormatURL(out var uri))
                return;

            await MediaManager.Open(uri, data);
            MediaManager.ToggleInfo();
        };

        app.Run(window);
    }
}
