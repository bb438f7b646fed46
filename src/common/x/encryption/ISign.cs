/*
 * Produces a signature over a byte segment and reports the signature's length in bytes.
 */
using System;

namespace common.x.encryption
{
	public interface ISign
	{
        byte[] Sign(ArraySegment<byte> payload);
        int SignatureBytesCount { get; }
	}
}
