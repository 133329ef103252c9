/*
 * Tests for MediaData using xUnit, covering four behaviours: mapping format names to raw formats,
 * building the raw URL from an address and options, the JSON round trip, and copying. Each test
 * builds its own instances with object initializers, so no state is shared between tests.
 */
namespace Unosquare.FFME.Tests;

using System.Text.Json;
using Xunit;
using static Unosquare.FFME.MediaData.Constants;

public class MediaDataTests
{
    [Fact]
    public void FormatRawURL_GivesSchemeAndOptionsInOrder_AndKeepsAsIsAddress()
    {
        var udp = new MediaData
        {
            Format = FormatMpegtsUdp,
            Address = "localhost:1234",
            Interface = "127.0.0.1",
            UdpFifoSize = "1000",
            UdpBufferSize = "2000",
            ExtraArgs = "ttl=4",
        };
        // The expected string shows the UDP options appended in a fixed order (localaddr,
        // fifo_size, buffer_size, then ExtraArgs), with '?' before the first option and '&'
        // between options.
        Assert.Equal("udp://localhost:1234?localaddr=127.0.0.1&fifo_size=1000&buffer_size=2000&ttl=4", udp.FormatRawURL());

        var srt = new MediaData
        {
            Format = FormatMpegtsSrt,
            Address = "srt://localhost:9000?pkt_size=1316",
            SrtMode = "caller",
            SrtLatency = "200",
            SrtMaxbw = "0",
            SrtStreamId = "live",
        };
        // The address already carries a scheme and a query, so the SRT options are joined with '&'
        // rather than a second '?'.
        Assert.True(srt.TryFormatURL(out var uri));
        Assert.Equal("srt://localhost:9000?pkt_size=1316&mode=caller&latency=200&maxbw=0&srt_streamid=live", uri.OriginalString);

        var rtsp = new MediaData { Format = FormatRtspOverTcp, Address = "rtsp://localhost/stream", Interface = "127.0.0.1" };
        // For RTSP over TCP the address is kept as given even though Interface is set, and
        // GetURIOptions returns null.
        Assert.Equal("rtsp://localhost/stream", rtsp.FormatRawURL());
        Assert.Null(rtsp.GetURIOptions());
    }

    /// <summary>
    /// Both RTSP transports and the multicast format map to "rtsp", while an unknown name maps to
    /// null.
    /// </summary>
    [Theory]
    [InlineData(FormatMpegtsUdp, RawFormatMpegtsUdp)]
    [InlineData(FormatMpegtsSrt, RawFormatMpegtsSrt)]
    [InlineData(FormatRtspOverTcp, "rtsp")]
    [InlineData(FormatRtspOverUdp, "rtsp")]
    [InlineData(FormatRtmpLive, RawFormatRtmpLive)]
    [InlineData(FormatAuto, RawFormatAsIs)]
    [InlineData(FormatRtspMulticast, "rtsp")]
    [InlineData("unknown", null)]
    public void GetRawFormat_MapsFormatNames(string format, string expected)
        => Assert.Equal(expected, MediaData.GetRawFormat(format));

    [Fact]
    public void Json_RoundTripKeepsFields_AndLeavesOutComputedFlags()
    {
        var data = new MediaData("agent")
        {
            Format = FormatMpegtsSrt,
            Address = "srt://localhost:9000",
            SrtLatency = "120",
            ExtraArgs = "a=b",
            VideoStreamIndex = 2,
        };

        var json = JsonSerializer.Serialize(data);
        // The computed flags must not be serialized, and strict equivalence checks that every
        // other field survives, including the UserAgent passed to the constructor.
        Assert.DoesNotContain(nameof(MediaData.IsSrt), json);
        Assert.DoesNotContain(nameof(MediaData.HaveVideoIndex), json);
        Assert.Equivalent(data, JsonSerializer.Deserialize<MediaData>(json), strict: true);
    }

    [Fact]
    public void DeepCopyAndOverwrite_KeepUserAgentUnlessTold()
    {
        var source = new MediaData("source agent") { Format = FormatMpegtsUdp, Address = "udp://localhost:1234", AudioStreamIndex = 1 };
        var target = new MediaData("target agent");

        // Overwrite copies the address and stream index but keeps the target's own UserAgent.
        target.Overwrite(source);
        Assert.Equal("target agent", target.UserAgent);
        Assert.Equal(source.Address, target.Address);
        Assert.Equal(1, target.AudioStreamIndex);

        target.Overwrite(source, overwriteUserAgent: true);
        Assert.Equal("source agent", target.UserAgent);

        // DeepCopy with no argument keeps the source's UserAgent, while passing one replaces it.
        Assert.Equal("source agent", source.DeepCopy().UserAgent);
        var copy = source.DeepCopy("other agent");
        Assert.Equal("other agent", copy.UserAgent);
        Assert.Equal(source.Format, copy.Format);
    }
}
