// Stand-in for the media engine's playing element, which no registry serves. It demuxes, decodes
// and renders nothing: it only raises the opening, changing and closing events so that
// MediaManager's handlers run. Its media info holds no programs or streams, IsPlaying stays false,
// DecodingBitRate stays 0, and RenderingVideo and RenderingAudio are never raised.
namespace Unosquare.FFME;

using Common;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

/// <summary>
/// Stand-in for the element that opens, decodes and renders media.
/// </summary>
public sealed class MediaElement : IDisposable
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MediaElement"/> class and registers it with the manager.
    /// </summary>
    public MediaElement() => MediaManager.RegisterMedia(this);

    public event EventHandler<MediaInitializingEventArgs> MediaInitializing;

    public event EventHandler<MediaOpeningEventArgs> MediaOpening;

    public event EventHandler<MediaOpenedEventArgs> MediaOpened;

    public event EventHandler<MediaOpeningEventArgs> MediaChanging;

    public event EventHandler<MediaOpenedEventArgs> MediaChanged;

    public event EventHandler<MediaFailedEventArgs> MediaFailed;

    public event EventHandler MediaClosed;

    public event EventHandler<RenderingVideoEventArgs> RenderingVideo;

    public event EventHandler<RenderingAudioEventArgs> RenderingAudio;

    public Uri Source { get; private set; }

    public bool IsMuted { get; set; }

    public bool IsOpening { get; private set; }

    public bool IsOpen { get; private set; }

    public bool IsPlaying { get; }

    public long DecodingBitRate { get; }

    public string MediaFormat { get; private set; }

    public StreamInfo VideoStream { get; private set; }

    public StreamInfo AudioStream { get; private set; }

    public ConfiguredTaskAwaitable<bool> Open(Uri uri) => Task.FromResult(OpenMedia(uri)).ConfigureAwait(false);

    public ConfiguredTaskAwaitable<bool> ChangeMedia()
    {
        var args = new MediaOpeningEventArgs { Options = new(), Info = new() };
        MediaChanging?.Invoke(this, args);
        TakeStreams(args.Options);
        MediaChanged?.Invoke(this, new());
        return Task.FromResult(true).ConfigureAwait(false);
    }

    public ConfiguredTaskAwaitable<bool> Close()
    {
        IsOpen = IsOpening = false;
        VideoStream = AudioStream = null;
        MediaClosed?.Invoke(this, EventArgs.Empty);
        return Task.FromResult(true).ConfigureAwait(false);
    }

    public void Dispose() => MediaManager.DeregisterMedia(this);

    private bool OpenMedia(Uri uri)
    {
        Source = uri;
        IsOpening = true;
        MediaInitializing?.Invoke(this, new() { Configuration = new(), MediaSource = uri.ToString() });

        // A handler may close the element while it opens.
        if (!IsOpening)
            return false;

        if (uri.IsFile && !File.Exists(uri.LocalPath))
        {
            IsOpening = false;
            MediaFailed?.Invoke(this, new());
            return false;
        }

        var args = new MediaOpeningEventArgs { Options = new(), Info = new() };
        MediaOpening?.Invoke(this, args);
        if (!IsOpening)
            return false;

        TakeStreams(args.Options);
        MediaFormat = uri.Scheme;
        IsOpen = true;
        IsOpening = false;
        MediaOpened?.Invoke(this, new());
        return true;
    }

    private void TakeStreams(MediaOptions options)
    {
        VideoStream = options.VideoStream;
        AudioStream = options.AudioStream;
    }
}
