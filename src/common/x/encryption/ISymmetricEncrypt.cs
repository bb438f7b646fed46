/*
 * Symmetric encryption over byte segments: Encrypt turns plaintext into ciphertext, and Decrypt
 * reverses it.
 */
using System;

namespace common.x.encryption
{
    public interface ISymmetricEncrypt
    {
        ArraySegment<byte> Encrypt( ArraySegment<byte> plaintext );
        ArraySegment<byte> Decrypt( ArraySegment<byte> cyphertext );
    }
}
