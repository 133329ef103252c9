namespace ffme.win.Services.Core
{
    /// <summary>
    /// Library-wide settings shared by the media manager.
    /// </summary>
    internal static class Library
    {
        /// <summary>
        /// The starting capacity of the per-second sample collections, such as the bit-rate buffers.
        /// </summary>
        public const int NumberCollectionPreallocation = 128;
    }
}
