/*
 * Compresses and decompresses ArraySegment buffers; the params overload compresses several
 * segments into one result.
 */
using System;

namespace common.x.compression
{
    public interface ICompress
    {
        ArraySegment<byte> Compress( ArraySegment<byte> uncompressed );
        ArraySegment<byte> Compress( params ArraySegment<byte>[] uncompressed );
        ArraySegment<byte> Decompress( ArraySegment<byte> compressed );
    }
}
