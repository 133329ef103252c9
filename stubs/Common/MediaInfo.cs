// Stand-in for the media engine's media and stream descriptions, which no registry serves.
// Nothing here demuxes: the media info of the stand-in element holds no programs or streams.
namespace Unosquare.FFME.Common;

using FFmpeg.AutoGen;
using System.Collections.Generic;

/// <summary>
/// Describes the programs and streams of the opened media.
/// </summary>
public sealed class MediaInfo
{
    public IReadOnlyList<ProgramInfo> Programs { get; init; } = [];

    /// <summary>
    /// Gets the streams, by stream index.
    /// </summary>
    public IReadOnlyDictionary<int, StreamInfo> Streams { get; init; } = new Dictionary<int, StreamInfo>();
}

/// <summary>
/// Describes a program of the media and its streams.
/// </summary>
public sealed class ProgramInfo
{
    public int ProgramId { get; init; }

    public IReadOnlyDictionary<string, string> Metadata { get; init; } = new Dictionary<string, string>();

    public bool IsComposed { get; init; }

    public IReadOnlyList<StreamInfo> Streams { get; init; } = [];
}

/// <summary>
/// Describes a stream of the media.
/// </summary>
public sealed class StreamInfo
{
    public int StreamId { get; init; }

    public int StreamIndex { get; init; }

    public string CodecName { get; init; }

    public string CodecProfile { get; init; }

    public int Channels { get; init; }

    public string Language { get; init; }

    public AVMediaType CodecType { get; init; }

    public string CodecTypeName { get; init; }

    public long BitRate { get; init; }

    public AVFieldOrder FieldOrder { get; init; }

    public string ColorRangeName { get; init; }

    public AVPixelFormat PixelFormat { get; init; }
}
