/*
 * MediaData holds the settings for one input stream: address, a format label, a local interface,
 * SRT and UDP options, extra arguments and chosen stream indices. Its public fields are marked for
 * System.Text.Json so they serialize. The format label decides the path. "mpegts udp" and "mpegts
 * srt" get a scheme prefix and query options in FormatRawURL, while every other label passes the
 * address through unchanged. PackInDictionary turns the same fields into a key/value map instead.
 * DeepCopy builds on Overwrite, and validation checks only the address.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace Unosquare.FFME
{
    [Serializable]
    public sealed class MediaData
    {
        /// <summary>
        /// System.Text.Json skips public fields unless they carry JsonInclude, so every stored
        /// setting here needs the attribute to round-trip. UserAgent is the one field that
        /// Overwrite leaves alone by default.
        /// </summary>
        [JsonInclude]
        public string UserAgent;

        /// <summary>
        /// Such as udp://239.0.0.1:1234?localaddr=127.0.0.1
        /// </summary>
        [JsonInclude]
        public string Interface;

        /// <summary>
        /// Such as mpegts
        /// </summary>
        [JsonInclude]
        public string Format;

        /// <summary>
        /// Address of the input resource, Such as udp://239.0.0.1:1234
        /// </summary>
        [JsonInclude]
        public string Address;

        /// <summary>
        /// The SRT settings are kept as strings. A null or empty value leaves that option out of
        /// both the URL query and the dictionary.
        /// </summary>
        [JsonInclude]
        public string SrtMode;

        [JsonInclude]
        public string SrtLatency;

        [JsonInclude]
        public string SrtMaxbw;

        [JsonInclude]
        public string SrtStreamId;

        /// <summary>
        /// The UDP sizes follow the same rule: they are sent as text and skipped when null or
        /// empty.
        /// </summary>
        [JsonInclude]
        public string UdpFifoSize;

        [JsonInclude]
        public string UdpBufferSize;

        /// <summary>
        /// ExtraArgs goes into the URL query as one segment after all other options, with nothing
        /// added to it.
        /// </summary>
        [JsonInclude]
        public string ExtraArgs;

        /// <summary>
        /// The value -1 means no stream is chosen. HaveVideoIndex tests &gt; -1, so index 0 counts
        /// as chosen.
        /// </summary>
        [JsonInclude]
        public int VideoStreamIndex = -1;

        [JsonInclude]
        public int AudioStreamIndex = -1;

        /// <summary>
        /// All strings start as null and both stream indices start at -1.
        /// </summary>
        public MediaData()
        {
        }

        public MediaData(string userAgent)
        {
            UserAgent = userAgent;
        }

        /// <summary>
        /// Return the format is "Mpegts udp"
        /// </summary>
        [JsonIgnore]
        public bool IsUdp
        {
            // The comparison is exact and case-sensitive, so only the label "mpegts udp" counts as
            // UDP.
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => IsUDP(Format);
        }
        /// <summary>
        /// Return the format is "Mpegts srt"
        /// </summary>
        [JsonIgnore]
        public bool IsSrt
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => IsSRT(Format);
        }

        /// <summary>
        /// Return the format is not URL rebase.
        /// </summary>
        [JsonIgnore]
        public bool IsAsIs
        {
            // This is true for a null Format and for the RTSP, RTMP and auto labels, because they
            // all fail both mpegts checks.
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => IsOther(IsUdp, IsSrt);
        }

        /// <summary>
        /// Returns the value indicating whether this instance has local address as its part.
        /// </summary>
        [JsonIgnore]
        public bool HasLocalAddress
        {
            // The result is the same as HasExtra; both are true only for the two mpegts labels.
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => HaveLocalAddress(IsUdp, IsSrt);
        }

        /// <summary>
        /// Returns the value indicating whether this instance supports extra arguments.
        /// </summary>
        [JsonIgnore]
        public bool HasExtra
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => HaveExtra(IsUdp, IsSrt);
        }

        /// <summary>
        /// Returns the value indicating whether audio stream is specified.
        /// </summary>
        [JsonIgnore]
        public bool HaveAudioIndex
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => AudioStreamIndex > -1;
        }

        /// <summary>
        /// Returns the value indicating whether video stream is specified.
        /// </summary>
        [JsonIgnore]
        public bool HaveVideoIndex
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => VideoStreamIndex > -1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsUDP(string format) => format == Constants.FormatMpegtsUdp;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsSRT(string format) => format == Constants.FormatMpegtsSrt;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsOther(bool isUdp, bool isSrt) => !isUdp && !isSrt;

        /// <summary>
        /// A null or unknown format counts as other here.
        /// </summary>
        public static bool IsOther(string format) => !IsUDP(format) && !IsSRT(format);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HaveLocalAddress(bool isUdp, bool isSrt) => isUdp || isSrt;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HaveLocalAddress(string format) => IsUDP(format) || IsSRT(format);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HaveExtra(bool isUdp, bool isSrt) => isUdp || isSrt;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HaveExtra(string format) => IsUDP(format) || IsSRT(format);

        /// <summary>
        /// Return the format.
        /// </summary>
        public static string GetRawFormat(string format) => format switch
        {
            Constants.FormatMpegtsSrt => Constants.RawFormatMpegtsSrt,
            Constants.FormatMpegtsUdp => Constants.RawFormatMpegtsUdp,
            Constants.FormatRtspOverTcp => Constants.RawFormatRtspOverTcp,
            Constants.FormatRtspOverUdp => Constants.RawFormatRtspOverUdp,
            Constants.FormatRtspMulticast => Constants.RawFormatRtspMulticast,
            Constants.FormatRtmpLive => Constants.RawFormatRtmpLive,
            Constants.FormatAuto => Constants.RawFormatAsIs,
            _ => null,
        };

        /// <summary>
        /// Gets the format URL.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool TryFormatURL(out Uri uri) => Uri.TryCreate(FormatRawURL(), UriKind.Absolute, out uri);


        /// <summary>
        /// Gets the format URL.
        /// </summary>
        public string FormatRawURL()
        {
            // An as-is address is returned untouched, with no scheme and no options added.
            if (IsAsIs)
                return Address;

            string createdURL = Address;

            if (IsSrt)
            {
                if (!createdURL.StartsWith("srt://"))
                    createdURL = "srt://" + createdURL;
            }
            else if (IsUdp)
            {
                if (!createdURL.StartsWith("udp://"))
                    createdURL = "udp://" + createdURL;
            }

            // Only UDP or SRT reach this point, so opts is a list. It may still be empty, in which
            // case no "?" is added.
            var opts = GetURIOptions();

            if (opts?.Count > 0)
            {
                // The separator depends on what the address already holds. With no "?", one is
                // added. With an existing query such as "?pkt=1", a "&" is added unless the
                // address already ends in "&".
                if (!createdURL.Contains('?'))
                    createdURL += "?";
                else if (!createdURL.EndsWith("&"))
                    createdURL += "&";
                createdURL += string.Join("&", opts);
            }

            return createdURL;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public MediaData DeepCopy(string userAgent = null)
        {
            // A passed userAgent replaces the source's one. Overwrite then runs without its flag,
            // so the constructor's value survives.
            var copy = new MediaData(userAgent ?? UserAgent);
            copy.Overwrite(this);
            return copy;
        }

        /// <summary>
        /// Every setting is copied across. Strings are immutable, so sharing the references between
        /// the two instances is harmless.
        /// </summary>
        public void Overwrite(MediaData with, bool overwriteUserAgent = false)
        {
            if (overwriteUserAgent)
                UserAgent = with.UserAgent;

            VideoStreamIndex = with.VideoStreamIndex;
            AudioStreamIndex = with.AudioStreamIndex;

            Format = with.Format;
            Address = with.Address;
            Interface = with.Interface;
            SrtMode = with.SrtMode;
            SrtLatency = with.SrtLatency;
            SrtMaxbw = with.SrtMaxbw;
            SrtStreamId = with.SrtStreamId;
            UdpFifoSize = with.UdpFifoSize;
            UdpBufferSize = with.UdpBufferSize;
            ExtraArgs = with.ExtraArgs;
        }

        /// <summary>
        /// Pack into options dictionary.
        /// </summary>
        public Dictionary<string, string> PackInDictionary()
        {
            // The keys come from Constants. Format is stored as the label, such as "mpegts udp",
            // not as its raw value.
            var result = new Dictionary<string, string>()
            {
                { Constants.Address, Address.Trim() },
                { Constants.Format, Format },
            };

            // The shared MediaManager setting is read at every call, so the same data can pack
            // differently once that setting changes.
            if (MediaManager.Instance.UseNoBufferMode)
                result.Add("fflags", "nobuffer");

            // localaddr is added only for UDP or SRT with a non-empty interface.
            if (HasLocalAddress && !string.IsNullOrEmpty(Interface))
                result.Add(Constants.Localaddr, Interface);

            // RTMP adds its raw format under "f", and the RTSP labels set rtsp_transport.
            // FormatAuto and unknown labels add nothing further.
            switch (Format)
            {
                case Constants.FormatRtmpLive:
                    result.Add("f", Constants.RawFormatRtmpLive);
                    break;

                case Constants.FormatRtspOverTcp:
                    result.Add("rtsp_transport", "tcp");
                    break;

                case Constants.FormatRtspOverUdp:
                    result.Add("rtsp_transport", "udp");
                    break;

                case Constants.FormatRtspMulticast:
                    result.Add("rtsp_transport", "udp_multicast");
                    break;

                // These dictionary keys use the Constants names, such as "udp_buffer_size". They
                // differ from the URL query names, such as "buffer_size".
                case Constants.FormatMpegtsUdp:
                    {
                        if (!string.IsNullOrEmpty(UdpBufferSize))
                            result.Add(Constants.UdpBufferSize, UdpBufferSize);
                        if (!string.IsNullOrEmpty(UdpFifoSize))
                            result.Add(Constants.UdpFifoSize, UdpFifoSize);
                        if (!string.IsNullOrEmpty(ExtraArgs))
                            result.Add(Constants.ExtraArgs, ExtraArgs);
                    }
                    break;

                case Constants.FormatMpegtsSrt:
                    {
                        if (!string.IsNullOrEmpty(SrtMode))
                            result.Add(Constants.SrtMode, SrtMode);
                        if (!string.IsNullOrEmpty(SrtLatency))
                            result.Add(Constants.SrtLatency, SrtLatency);
                        if (!string.IsNullOrEmpty(SrtMaxbw))
                            result.Add(Constants.SrtMaxbw, SrtMaxbw);
                        if (!string.IsNullOrEmpty(SrtStreamId))
                            result.Add(Constants.SrtStreamId, SrtStreamId);
                        if (!string.IsNullOrEmpty(ExtraArgs))
                            result.Add(Constants.ExtraArgs, ExtraArgs);
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Formats other than UDP and SRT yield null, which FormatRawURL treats as "no options".
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public List<string> GetURIOptions() => IsUdp ? GetUdpURIOptions() : IsSrt ? GetSrtURIOptions() : null;

        public List<string> GetSrtURIOptions()
        {
            var result = new List<string>();
            // When this method is called directly on a non-SRT instance, localaddr and ExtraArgs
            // are skipped. Mode, latency, maxbw and stream id are still added.
            if (HasLocalAddress && !string.IsNullOrEmpty(Interface))
                result.Add("localaddr=" + Interface);
            if (!string.IsNullOrEmpty(SrtMode))
                result.Add("mode=" + SrtMode);
            if (!string.IsNullOrEmpty(SrtLatency))
                result.Add("latency=" + SrtLatency);
            if (!string.IsNullOrEmpty(SrtMaxbw))
                result.Add("maxbw=" + SrtMaxbw);
            // The URL key "srt_streamid" differs from the dictionary key "srt_stream_id".
            if (!string.IsNullOrEmpty(SrtStreamId))
                result.Add("srt_streamid=" + SrtStreamId);
            if (HasExtra && !string.IsNullOrEmpty(ExtraArgs))
                result.Add(ExtraArgs);
            return result;
        }

        public List<string> GetUdpURIOptions()
        {
            var result = new List<string>();
            if (HasLocalAddress && !string.IsNullOrEmpty(Interface))
                result.Add("localaddr=" + Interface);
            if (!string.IsNullOrEmpty(UdpFifoSize))
                result.Add("fifo_size=" + UdpFifoSize);
            if (!string.IsNullOrEmpty(UdpBufferSize))
                result.Add("buffer_size=" + UdpBufferSize);
            if (HasExtra && !string.IsNullOrEmpty(ExtraArgs))
                result.Add(ExtraArgs);
            return result;
        }

        /// <summary>
        /// The "Format auto" label accepts any element format.
        /// </summary>
        public bool CompareFormats(MediaElement element)
        {
            if (Format == Constants.FormatAuto)
                return true;

            // RTSP over TCP, over UDP and multicast map to the same raw value, so any one matches "rtsp".
            var rawFormat = this.GetRawFormat();

            // A null or unrecognised label never matches.
            if (rawFormat == null)
                return false;

            // The match is exact string equality with the element's MediaFormat. For example,
            // "rtmp live" matches only "live_flv".
            return element.MediaFormat == rawFormat;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public string GetRawFormat() => GetRawFormat(Format);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal bool ValidateMediaData() => ValidateAddress();

        internal bool ValidateAddress() => !(string.IsNullOrWhiteSpace(Address)
            || (IsSrt ? !Address.StartsWith("srt://") : IsUdp ? !Address.StartsWith("udp://") : !IsAsIs));

        public static class Constants
        {
            /// <summary>
            /// These are the user-facing labels that Format holds. The RawFormat values below are
            /// what GetRawFormat maps them to.
            /// </summary>
            public const string FormatAuto = "Format auto";
            public const string FormatMpegtsUdp = "mpegts udp";
            public const string FormatMpegtsSrt = "mpegts srt";
            public const string FormatRtspOverTcp = "rtsp over tcp";
            public const string FormatRtspOverUdp = "rtsp over udp";
            public const string FormatRtspMulticast = "rtsp multicast";
            public const string FormatRtmpLive = "rtmp live";
            public const string RawFormatAsIs = "auto";
            public const string RawFormatMpegtsUdp = "udp";
            public const string RawFormatMpegtsSrt = "srt";
            public const string RawFormatRtspOverTcp = "rtsp";
            public const string RawFormatRtspOverUdp = "rtsp";
            public const string RawFormatRtspMulticast = "rtsp";
            public const string RawFormatRtmpLive = "live_flv";

            /// <summary>
            /// These are the keys written by PackInDictionary.
            /// </summary>
            internal const string Format = "format";
            internal const string Address = "address";
            internal const string Localaddr = "localaddr";
            internal const string SrtMode = "srt_mode";
            internal const string SrtLatency = "srt_latency";
            internal const string SrtMaxbw = "srt_maxbw";
            internal const string SrtStreamId = "srt_stream_id";
            internal const string UdpFifoSize = "udp_fifo_size";
            internal const string UdpBufferSize = "udp_buffer_size";
            internal const string ExtraArgs = "extra_args";
        }
    }
}
