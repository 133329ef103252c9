namespace Unosquare.FFME.Windows.Utilities
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Provides methods to perform buffer operations.
    /// </summary>
    internal static class BufferHelper
    {
        /// <summary>
        /// Copies blocks of memory.
        /// </summary>
        /// <param name="src">The source address.</param>
        /// <param name="dest">The destination address.</param>
        /// <param name="count">The count.</param>
        public static unsafe void memcpy(void* src, void* dest, uint count)
        {
            // Argument order differs: memcpy takes source first, CopyBlock takes destination
            // first. The copy is a raw byte count, and overlapping ranges are not handled.
            Unsafe.CopyBlock(dest, src, count);
        }
    }
}
