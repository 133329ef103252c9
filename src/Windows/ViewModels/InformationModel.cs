namespace Unosquare.FFME.Windows.ViewModels;

using Common;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Timers;

/// <summary>
/// Provides access to the currently opened media details.
/// </summary>
internal sealed partial class InformationModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Generated as the observable FrameRate property; taken from the manager every second.
    /// </summary>
    [ObservableProperty]
    private double m_frameRate;

    [ObservableProperty]
    private long m_videoBitRate;

    [ObservableProperty]
    private long m_audioBitRate;

    [ObservableProperty]
    private MediaElement m_media;

    [ObservableProperty]
    private StreamInfo m_videoStream;

    [ObservableProperty]
    private StreamInfo m_audioStream;

    private readonly Timer m_updateTimer = new(1000d);

    /// <summary>
    /// Initializes a new instance of the <see cref="InformationModel"/> class.
    /// </summary>
    public InformationModel()
    {
        // The handler is attached to a static event, so the manager holds this instance alive
        // until Dispose removes the handler.
        MediaManager.OnMediaChanged += MediaManager_OnMediaChanged;
        m_updateTimer.Elapsed += UpdateDynamicProperties;
        m_updateTimer.Start();
        MediaManager_OnMediaChanged(null);
    }

    /// <summary>
    /// Stops following the manager, so the instance can be collected.
    /// </summary>
    public void Dispose()
    {
        MediaManager.OnMediaChanged -= MediaManager_OnMediaChanged;
        m_updateTimer.Dispose();
    }

    /// <summary>
    /// Signature matches a timer Elapsed handler, but the body reads neither argument, so passing
    /// nulls is allowed.
    /// </summary>
    private void UpdateDynamicProperties(object sender, ElapsedEventArgs args)
    {
        FrameRate = MediaManager.Instance.FrameRate;

        if (VideoStream is not null)
        {
            VideoBitRate = VideoStream.BitRate;
        }

        if (AudioStream is not null)
        {
            AudioBitRate = AudioStream.BitRate;
        }
    }

    private void MediaManager_OnMediaChanged(MediaOpenedEventArgs args)
    {
        if (MediaManager.SelectedMedia is null)
        {
            Media = null;
            // Both streams are cleared together so the bit rates below keep their last values
            // instead of reading a stale stream.
            VideoStream = AudioStream = null;
        }
        else
        {
            Media = MediaManager.SelectedMedia;
            VideoStream = MediaManager.SelectedMedia.VideoStream;
            AudioStream = MediaManager.SelectedMedia.AudioStream;
        }

        // Copies the current stream bit rates right after selection changes; with no media both
        // checks fail and nothing is set.
        UpdateDynamicProperties(null, null);
    }
}
