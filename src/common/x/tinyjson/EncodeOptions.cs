/*
 * Bit-flag options for JSON encoding; combine them with OR, so PrettyPrint | NoTypeHints gives 3,
 * and None (0) sets no flag.
 */
using System;

namespace common.x.tinyjson
{
    [Flags]
    public enum EncodeOptions
    {
        None                = 0,
        PrettyPrint         = 1 << 0,
        NoTypeHints         = 1 << 1,
        DateTimeAsMSSinceEpoch = 1 << 2
    }
}
