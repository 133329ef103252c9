// Stand-in for the media engine's opening options, which no registry serves. The stand-in element
// takes the chosen streams from MediaOptions; it passes the container configuration to no decoder.
namespace Unosquare.FFME.Common;

using System.Collections.Generic;

/// <summary>
/// The options chosen while media opens or changes.
/// </summary>
public sealed class MediaOptions
{
    public StreamInfo AudioStream { get; set; }

    public StreamInfo VideoStream { get; set; }

    public bool IsTimeSyncDisabled { get; set; }
}

/// <summary>
/// The options of the input container, set while media initializes.
/// </summary>
public sealed class ContainerConfiguration
{
    public GlobalOptions GlobalOptions { get; } = new();

    /// <summary>
    /// Gets the demuxer options, by name.
    /// </summary>
    public Dictionary<string, string> PrivateOptions { get; } = [];
}

/// <summary>
/// The global flags of the input container.
/// </summary>
public sealed class GlobalOptions
{
    public bool FlagNoBuffer { get; set; }
}
