namespace Unosquare.FFME
{
    using Common;
    using CommunityToolkit.Mvvm.ComponentModel;
    using ffme.win.Services.Core;
    using FFmpeg.AutoGen;
    using Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using Windows;

    /// <summary>
    /// The core media element controlling near everything in this library.
    /// </summary>
    public sealed class MediaManager : ObservableObject
    {
        private static readonly List<MediaElement> AllMediaInternal = [];
        private static readonly Dictionary<Type, IApperanceModule> AllModulesInternal = [];
        private static readonly List<ApperanceManager> AllAppearanceManagers = [];
        internal static MediaManager m_instance;
        private const int WM_APPCOMMAND = 0x0319;
        private const int APPCOMMAND_VOLUME_MUTE = 0x80000;
        private static readonly Dictionary<MediaElement, MediaData> OptionsBuffer = [];
        private static readonly List<Uri> ProcessingURIs = [];
        private static readonly List<float> VideoBitRateBuffer = new(Library.NumberCollectionPreallocation);
        private static readonly List<int> AudioBitRateBuffer = new(Library.NumberCollectionPreallocation);
        private static readonly Timer ReloadTimer = new(4000d) { AutoReset = false, Enabled = true };
        private static readonly System.Windows.Threading.DispatcherTimer DataUpdateTimer = new(System.Windows.Threading.DispatcherPriority.Normal, Application.Current.Dispatcher);
        private static DateTime m_DataUpdateLastTime;
        private static int m_FrameCount;
        private static int m_TotalFrameCount;
        private static long m_LastPictureNumber;
        private static long m_DroppedFrameCount;
        private static bool m_IsChangingBufferMode;
        private static bool m_ShouldReloadMedia;
        private static MediaElement m_selectedMedia;
        private static double m_FrameRate;
        private static double m_VideoBitRate;
        private static double m_AudioBitRate;
        private static double m_MinimalBitrate;
        private static double m_MaximalBitrate;
        private static bool m_AutoReloadMedia = true;
        private static bool m_UseNoBufferMode;
        private static bool m_IsRecording;

        static MediaManager()
        {
            m_instance = new MediaManager();
            DataUpdateTimer.Interval = TimeSpan.FromSeconds(1);
            DataUpdateTimer.Tick += DataUpdateTimer_Tick;
            DataUpdateTimer.Stop();
            // The timer elapses on a pool thread; the reload runs on the dispatcher with the rest of the manager.
            ReloadTimer.Elapsed += (sender, args) => DataUpdateTimer.Dispatcher.InvokeAsync(() => ReloadTimer_MediaReloadCallback(sender, args));
            ReloadTimer.Stop();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaManager"/> class.
        /// </summary>
        public MediaManager()
        {
            m_instance = this;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static MediaManager Instance => m_instance;

        /// <summary>
        /// Gets all media.
        /// </summary>
        /// <value>
        /// All media.
        /// </value>
        public static IReadOnlyList<MediaElement> AllMedia => AllMediaInternal;

        /// <summary>
        /// All modules.
        /// </summary>
        public static IReadOnlyDictionary<Type, IApperanceModule> AllModules => AllModulesInternal;

        /// <summary>
        /// Adds a library module that will be registered after the library is initialized
        /// </summary>
        /// <param name="module">The module.</param>
        public static void AddModule(IApperanceModule module)
        {
            var type = module.GetType();

            if (AllModulesInternal.ContainsKey(type))
                AllModulesInternal[type] = module;
            else
                AllModulesInternal.Add(type, module);

            AllAppearanceManagers.ForEach(manager => manager.OnModuleAttached(module));
        }

        /// <summary>
        /// Adds a library module.
        /// Shall only be used for modules that do not depend on library initialization
        /// and can be registered before the library is initializing.
        /// </summary>
        /// <param name="module">The module.</param>
        public static void AddUnsafeModule(IApperanceModule module)
        {
            AllModulesInternal.Add(module.GetType(), module);
            AllAppearanceManagers.ForEach(manager => manager.OnModuleAttached(module));
        }

        /// <summary>
        /// Removes a library module.
        /// </summary>
        /// <param name="module">The module.</param>
        public static void RemoveModule(IApperanceModule module)
        {
            if (AllModulesInternal.Remove(module.GetType()))
                AllAppearanceManagers.ForEach(manager => manager.OnModuleDetached(module));
        }

        public static void AttachAppearanceManager(ApperanceManager manager)
        {
            if (manager is null)
                return;

            AllAppearanceManagers.Add(manager);
            foreach (IApperanceModule module in AllModulesInternal.Values)
                manager.OnModuleAttached(module);
        }

        public static void DetachAppearanceManager(ApperanceManager manager)
        {
            if (manager is null)
                return;

            if (AllAppearanceManagers.Remove(manager))
                foreach (IApperanceModule module in AllModulesInternal.Values)
                    manager.OnModuleDetached(module);
        }

        public static T GetModule<T>()
            where T : IApperanceModule
            => AllModulesInternal.TryGetValue(typeof(T), out var module) ? (T)module : default;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ToggleInfo() => InfoVisibility = InfoVisibility switch
        {
            Visibility.Collapsed => Visibility.Visible,
            Visibility.Visible => Visibility.Collapsed,
            Visibility.Hidden => Visibility.Collapsed,
            _ => Visibility.Collapsed,
        };

        public static event Action<MediaOpenedEventArgs> OnMediaChanged;

        public static event Action<MediaFailedEventArgs> OnMediaFailed;

        public readonly struct MediaElementChangedEventArgs
        {
            public readonly MediaElement OldElement;

            public readonly MediaElement NewElement;

            public MediaElementChangedEventArgs(MediaElement old, MediaElement @new)
            {
                OldElement = old;
                NewElement = @new;
            }
        }

        public delegate void OnMediaElementChangedDelegate(MediaManager manager, MediaElementChangedEventArgs args);

        public static event OnMediaElementChangedDelegate OnMediaElementChanging;

        public static event Action OnMediaClosed;

        public static event Action<RenderingVideoEventArgs> OnMediaRenderingVideo;

        public static event Action<RenderingAudioEventArgs> OnMediaRenderingAudio;

        /// <summary>
        /// 添加事件
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void AddEvents(MediaElement media)
        {
            if (media is null)
                return;

            media.MediaOpening += Media_MediaOpening;
            media.MediaOpened += Media_MediaChanged;

            media.MediaChanging += Media_MediaChanging;

            media.MediaChanged += Media_MediaChanged;

            media.MediaInitializing += Media_MediaInitializing;

            media.RenderingVideo += Media_RenderingVideo;
            media.RenderingAudio += Media_RenderingAudio;

            media.MediaClosed += Media_MediaClosed;

            media.MediaFailed += Media_MediaFailed;
        }

        /// <summary>
        /// 移除事件
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void RemoveEvents(MediaElement media)
        {
            if (media is null)
                return;

            media.MediaOpening -= Media_MediaOpening;
            media.MediaOpened -= Media_MediaChanged;

            media.MediaChanging -= Media_MediaChanging;

            media.MediaChanged -= Media_MediaChanged;

            media.MediaInitializing -= Media_MediaInitializing;

            media.RenderingVideo -= Media_RenderingVideo;
            media.RenderingAudio -= Media_RenderingAudio;

            media.MediaClosed -= Media_MediaClosed;

            media.MediaFailed -= Media_MediaFailed;

            ReloadTimer.Stop();
        }

        /// <summary>
        /// Shortcut for opening a uri to the Selected media.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="options">The options.</param>
        public static async Task Open(Uri uri, MediaData options = null)
        {
            if (options is null)
                options = new("<Autogenerated>")
                {
                    Address = uri.ToString()
                };
            else if (uri is null)
            {
                if (!Uri.TryCreate(options.Address, UriKind.Absolute, out uri))
                    throw new ArgumentNullException("uri & options.Address");
            }
            else if (string.IsNullOrWhiteSpace(options.Address))
                options.Address = uri.ToString();

            var media = SelectedMedia;
            if (!OptionsBuffer.TryAdd(media, options))
                OptionsBuffer[media] = options;
            if (ProcessingURIs.Exists(processingUri => processingUri == uri))
                return;

            ProcessingURIs.Add(uri);
            await media.Open(uri);
            ProcessingURIs.Remove(uri);
        }

        /// <summary>
        /// Shortcut for closing the Selected media.
        /// </summary>
        public static ConfiguredTaskAwaitable<bool> Close()
        {
            m_ShouldReloadMedia = false;
            if (Instance != null)
                Instance.AutoReloadMedia = false;
            InfoVisibility = Visibility.Hidden;
            return SelectedMedia.Close();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetMute(bool state) => SelectedMedia.IsMuted = state;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ToggleMute() => SetMute(!SelectedMedia.IsMuted);

        public static async Task ReloadAssociatedMedia(MediaData data)
        {
            foreach (var item in OptionsBuffer)
            {
                if (item.Value != data)
                    continue;

                if (data.CompareFormats(item.Key))
                    await item.Key.ChangeMedia();
                else
                    await item.Key.Open(item.Key.Source);
            }
        }

        public static bool TryGetMediaOptions(MediaElement element, out MediaData options)
            => OptionsBuffer.TryGetValue(element, out options);

        /// <summary>
        /// Gets the selected media.
        /// </summary>
        /// <value>
        /// The selected media.
        /// </value>
        public static MediaElement SelectedMedia
        {
            get => m_selectedMedia;
            internal set
            {
                if (m_selectedMedia == value)
                    return;

                RemoveEvents(m_selectedMedia);

                OnMediaElementChanging?.Invoke(m_instance, new(m_selectedMedia, value));

                m_selectedMedia = value;

                OnMediaChanged?.Invoke(null);
                m_instance.OnPropertyChanged(nameof(SelectedMedia));

                AddEvents(value);
            }
        }

        public static MediaData SelectedOptions =>
            OptionsBuffer.GetValueOrDefault(SelectedMedia);

        /// <summary>
        /// Gets the visibility of the information panel.
        /// </summary>
        /// <value>
        /// The information visibility.
        /// </value>
        public static Visibility InfoVisibility
        {
            get => IInformationControl.AllControls.Count > 0 && IInformationControl.AllControls[0] is IInformationControl control
                    ? control.Visibility : Visibility.Hidden;
            set => IInformationControl.AllControls.ForEach(i => i.Visibility = value);
        }

        /// <summary>
        /// Gets the video frame rate.
        /// </summary>
        /// <value>
        /// The frame rate.
        /// </value>
        public double FrameRate
        {
            get => m_FrameRate;
            internal set => SetProperty(ref m_FrameRate, value);
        }

        /// <summary>
        /// Gets the dropped frame count.
        /// </summary>
        /// <value>
        /// The dropped frame count.
        /// </value>
        public long DroppedFrameCount
        {
            get => m_DroppedFrameCount;
            internal set => SetProperty(ref m_DroppedFrameCount, value);
        }

        /// <summary>
        /// Gets the video bit rate.
        /// </summary>
        /// <value>
        /// The video bit rate.
        /// </value>
        public double VideoBitRate
        {
            get => m_VideoBitRate;
            internal set => SetProperty(ref m_VideoBitRate, value);
        }

        /// <summary>
        /// Gets the audio bit rate.
        /// </summary>
        /// <value>
        /// The audio bit rate.
        /// </value>
        public double AudioBitRate
        {
            get => m_AudioBitRate;
            internal set => SetProperty(ref m_AudioBitRate, value);
        }

        /// <summary>
        /// Gets the minimal decoding bitrate.
        /// </summary>
        /// <value>
        /// The minimal bitrate.
        /// </value>
        public double MinimalBitrate
        {
            get => m_MinimalBitrate;
            internal set => SetProperty(ref m_MinimalBitrate, value);
        }

        /// <summary>
        /// Gets the maximal decoding bitrate.
        /// </summary>
        /// <value>
        /// The maximal bitrate.
        /// </value>
        public double MaximalBitrate
        {
            get => m_MaximalBitrate;
            internal set => SetProperty(ref m_MaximalBitrate, value);
        }

        public double DecodingBitRate => SelectedMedia.DecodingBitRate;

        /// <inheritdoc/>
        /// <summary>
        /// Gets or sets a value indicating whether [automatic reload media].
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic reload media]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoReloadMedia
        {
            get => m_AutoReloadMedia;
            set
            {
                if (SetProperty(ref m_AutoReloadMedia, value))
                {
                    if (value)
                    {
                        if (m_ShouldReloadMedia)
                            ReloadTimer_MediaReloadCallback(this, null);
                    }
                    else
                        ReloadTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether no buffer mode enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if [use no buffer]; otherwise, <c>false</c>.
        /// </value>
        public bool UseNoBufferMode
        {
            get => m_UseNoBufferMode;
            set
            {
                if (m_IsChangingBufferMode)
                    return;

                if (SetProperty(ref m_UseNoBufferMode, value))
                    OnBufferModeChanged();
            }
        }

        public bool IsRecoding
        {
            get => m_IsRecording;
            set => SetProperty(ref m_IsRecording, value);
        }

        private static async void ReloadTimer_MediaReloadCallback(
            object sender,
            ElapsedEventArgs args)
        {
            if (m_ShouldReloadMedia is false)
                return;

            m_ShouldReloadMedia = false;
            if (TryGetMediaOptions(SelectedMedia, out var mediaData))
                await Open(SelectedMedia.Source, mediaData);

            if (m_AutoReloadMedia && SelectedMedia.IsOpening is false && SelectedMedia.IsOpen is false)
                ReloadTimer.Start();
        }

        private static void DataUpdateTimer_Tick(object sender, EventArgs args)
        {
            var now = DateTime.Now;

            if (m_instance != null)
            {
                var timeDifference = now - m_DataUpdateLastTime;
                var frequency = 1d / timeDifference.TotalSeconds;
                if (SelectedMedia.IsPlaying)
                {
                    m_instance.FrameRate = m_FrameCount * frequency;

                    m_instance.AudioBitRate = AudioBitRateBuffer.Count <= 0 ? 0 :
                        AudioBitRateBuffer.Sum() * frequency;
                    m_instance.DroppedFrameCount = m_LastPictureNumber - (m_TotalFrameCount + m_FrameCount);

                    var videoBitRate = VideoBitRateBuffer.Count > 0 ? VideoBitRateBuffer.Average() * frequency : 0d;
                    m_instance.VideoBitRate = videoBitRate;
                    if (videoBitRate > 0d)
                    {
                        m_instance.MinimalBitrate = double.IsNaN(m_MinimalBitrate) ? videoBitRate : Math.Min(m_MinimalBitrate, videoBitRate);
                        m_instance.MaximalBitrate = double.IsNaN(m_MaximalBitrate) ? videoBitRate : Math.Max(m_MaximalBitrate, videoBitRate);
                    }
                }
                else
                {
                    m_instance.FrameRate = 0d;
                    m_instance.VideoBitRate = 0d;
                    m_instance.AudioBitRate = 0d;
                }
            }

            m_DataUpdateLastTime = now;
            m_TotalFrameCount += m_FrameCount;
            m_FrameCount = 0;

            VideoBitRateBuffer.Clear();
            AudioBitRateBuffer.Clear();
        }

        private static async void OnBufferModeChanged()
        {
            m_IsChangingBufferMode = true;
            var reloadingBuffer = new ConfiguredTaskAwaitable<bool>[OptionsBuffer.Count];
            var iterator = 0;
            foreach (var media in OptionsBuffer.Keys)
                reloadingBuffer[iterator++] = media.Open(media.Source);

            for (iterator = 0; iterator < reloadingBuffer.Length; iterator++)
                await reloadingBuffer[iterator];

            m_IsChangingBufferMode = false;
        }

        private static void Media_MediaOpening(object sender, MediaOpeningEventArgs args)
        {
            if (!OptionsBuffer.TryGetValue((MediaElement)sender, out var mediaData))
            {
                ((MediaElement)sender).Close();
                return;
            }

            if (args.Info.Programs is not null &&
                args.Info.Programs.Count > 0)
            {
                var program = args.Info.Programs
                    .Where(it => it.Streams.Any(a => a.CodecType == AVMediaType.AVMEDIA_TYPE_AUDIO) &&
                                 it.Streams.Any(b => b.CodecType == AVMediaType.AVMEDIA_TYPE_VIDEO))
                    .FirstOrDefault();

                if (program is not null)
                {
                    if (!mediaData.HaveAudioIndex)
                        args.Options.AudioStream = FindStream(AVMediaType.AVMEDIA_TYPE_AUDIO, ref mediaData.AudioStreamIndex, program);

                    if (!mediaData.HaveVideoIndex)
                        args.Options.VideoStream = FindStream(AVMediaType.AVMEDIA_TYPE_VIDEO, ref mediaData.VideoStreamIndex, program);
                }
            }
        }

        private static void Media_MediaChanging(object sender, MediaOpeningEventArgs args)
        {
            if (!OptionsBuffer.TryGetValue((MediaElement)sender, out var mediaData))
            {
                ((MediaElement)sender).Close();
                return;
            }

            args.Options.IsTimeSyncDisabled = true;

            if (mediaData.AudioStreamIndex >= 0)
                args.Options.AudioStream = args.Info.Streams[mediaData.AudioStreamIndex];

            if (mediaData.VideoStreamIndex >= 0)
                args.Options.VideoStream = args.Info.Streams[mediaData.VideoStreamIndex];
        }

        private static void Media_MediaInitializing(object sender, MediaInitializingEventArgs args)
        {
            if (!OptionsBuffer.TryGetValue((MediaElement)sender, out var mediaData))
            {
                ((MediaElement)sender).Close();
                return;
            }

            args.Configuration.GlobalOptions.FlagNoBuffer = m_UseNoBufferMode;

            var filteredOptions = args.Configuration.PrivateOptions;
            var extractedOptions = mediaData.PackInDictionary();
            foreach (var option in extractedOptions)
            {
                filteredOptions[option.Key] = option.Value;
            }

            if (args.MediaSource.StartsWith("http://") || args.MediaSource.StartsWith("https://"))
                filteredOptions["user_agent"] = mediaData.UserAgent;
        }

        private static void Media_MediaChanged(object sender, MediaOpenedEventArgs args)
        {
            m_instance.FrameRate = m_FrameCount = 0;
            m_TotalFrameCount = 0;
            m_MinimalBitrate = m_MaximalBitrate = double.NaN;
            m_DataUpdateLastTime = DateTime.Now;
            if (args is null)
                InfoVisibility = Visibility.Visible;

            DataUpdateTimer.Start();
            OnMediaChanged?.Invoke(args);
        }

        private static void Media_MediaClosed(object sender, EventArgs args)
        {
            DataUpdateTimer.Stop();
            if (Instance != null)
            {
                m_instance.VideoBitRate = 0;
                m_instance.AudioBitRate = 0;
                m_instance.FrameRate = 0;

                m_instance.MinimalBitrate = double.NaN;
                m_instance.MaximalBitrate = double.NaN;
            }

            OnMediaClosed?.Invoke();
        }

        private static void Media_RenderingVideo(object sender, RenderingVideoEventArgs args)
        {
            m_FrameCount++;
            VideoBitRateBuffer.Add((float)SelectedMedia.DecodingBitRate);
            m_LastPictureNumber = args.PictureNumber;
            OnMediaRenderingVideo?.Invoke(args);
        }

        private static void Media_RenderingAudio(object sender, RenderingAudioEventArgs args)
        {
            AudioBitRateBuffer.Add(args.Samples * args.BitsPerSample);
            OnMediaRenderingAudio?.Invoke(args);
        }

        private static void Media_MediaFailed(object sender, MediaFailedEventArgs args)
        {
            m_ShouldReloadMedia = true;
            if (!m_AutoReloadMedia)
            {
                OnMediaFailed?.Invoke(args);
                return;
            }

            ReloadTimer.Start();
        }

        private static StreamInfo FindStream(AVMediaType type, ref int iterator, ProgramInfo program)
        {
            iterator = 0;
            while (iterator < program.Streams.Count)
            {
                if (program.Streams[iterator].CodecType == type)
                {
                    var stream = program.Streams[iterator];
                    iterator = stream.StreamIndex;
                    return stream;
                }

                iterator++;
            }

            return null;
        }

        /// <summary>
        /// Notifies the associated MediaElement of this manager of its creation.
        /// If it's the first MediaElement, it's Selected upon registration.
        /// </summary>
        /// <param name="element">The element.</param>
        internal static void RegisterMedia(MediaElement element)
        {
            if (element is null)
                return;

            AllMediaInternal.Add(element);

            if (SelectedMedia is null)
                SelectedMedia = element;
        }

        internal static void DeregisterMedia(MediaElement element)
        {
            if (element is null)
                return;

            AllMediaInternal.Remove(element);
            OptionsBuffer.Remove(element);

            SelectedMedia = AllMediaInternal.Count == 0 ?
                null : AllMediaInternal[AllMediaInternal.Count - 1];
        }


    }
}
