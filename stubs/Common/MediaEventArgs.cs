// Stand-in for the media engine's event arguments, which no registry serves: only the members
// that MediaManager reads.
namespace Unosquare.FFME.Common;

using System;

public sealed class MediaInitializingEventArgs : EventArgs
{
    public ContainerConfiguration Configuration { get; init; }

    public string MediaSource { get; init; }
}

public sealed class MediaOpeningEventArgs : EventArgs
{
    public MediaOptions Options { get; init; }

    public MediaInfo Info { get; init; }
}

public sealed class MediaOpenedEventArgs : EventArgs
{
}

public sealed class MediaFailedEventArgs : EventArgs
{
}

public sealed class RenderingVideoEventArgs : EventArgs
{
    public long PictureNumber { get; init; }
}

public sealed class RenderingAudioEventArgs : EventArgs
{
    public int Samples { get; init; }

    public int BitsPerSample { get; init; }
}
