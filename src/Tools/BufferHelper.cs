/*
 * Copies count bytes of raw memory from a source pointer to a destination pointer.
 */
namespace Unosquare.FFME.Tools
{
    using System.Runtime.CompilerServices;

    internal static class BufferHelper
    {
        public static unsafe void memcpy(void* src, void* dest, uint count)
        {
            // CopyBlock takes the destination first, so the arguments are reversed here.
            Unsafe.CopyBlock(dest, src, count);
        }
    }
}
