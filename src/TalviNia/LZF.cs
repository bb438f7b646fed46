/*
 * Compress is an instance method because it owns a table of the last input position seen for each
 * hashed 3-byte prefix. It walks the input once, writing a back reference when that earlier
 * position really matches at least three bytes within reach. Otherwise it appends to the open
 * literal run, whose control byte is filled in when the run closes. Decompress needs no state and
 * copies from its own output. Compress resets and reuses the table, so calls on one instance must
 * not overlap.
 */
using System;

namespace TalviNia
{
    /// <summary>
    /// LZF compression (the liblzf data format). The data is a series of runs: a control byte
    /// below 32 is followed by that many plus one literal bytes; a higher one is a back reference,
    /// its top three bits the length less two (7: add the next byte), its low five bits and the
    /// next byte the distance back less one. Both methods answer the bytes written, or 0 when the
    /// output is too small or the input is not LZF data.
    /// </summary>
    public class LZF
    {
        /// <summary>
        /// A 14-bit hash gives 16384 table slots.
        /// </summary>
        private const int HLOG = 14;
        /// <summary>
        /// At most 32 literals per run, so a literal control byte is 0 to 31.
        /// </summary>
        private const int MAX_LIT = 1 << 5;
        /// <summary>
        /// Distances fit in 13 bits, five in the control byte and eight in the next, so at most
        /// 8192.
        /// </summary>
        private const int MAX_OFF = 1 << 13;
        /// <summary>
        /// 264 is the longest match: its code of 262 is 7 plus an extra byte of 255.
        /// </summary>
        private const int MAX_REF = (1 << 8) + (1 << 3);

        private readonly int[] m_hashTable = new int[1 << HLOG];

        public int Compress(byte[] input, int inputLength, byte[] output, int outputLength)
        {
            // Every slot starts at -1 so positions from an earlier call are never used.
            for (int i = 0; i < m_hashTable.Length; i++)
            {
                m_hashTable[i] = -1;
            }

            int iidx = 0;
            int oidx = 0;
            // ctrlIdx is where the open literal run's control byte is reserved, and lit is how
            // many literals that run holds.
            int ctrlIdx = 0;
            int lit = 0;
            while (iidx < inputLength)
            {
                int reference = -1;
                // Hashing needs three bytes, so the last two input bytes always go out as
                // literals.
                if (iidx + 2 < inputLength)
                {
                    uint triple = (uint)(input[iidx] << 16 | input[iidx + 1] << 8 | input[iidx + 2]);
                    // The prefix is multiplied by a fixed constant and its top 14 bits kept,
                    // giving a slot from 0 to 16383. The slot is then pointed at the current
                    // position.
                    int hval = (int)((triple * 2654435761u) >> (32 - HLOG));
                    reference = m_hashTable[hval];
                    m_hashTable[hval] = iidx;
                }

                // off is the distance less one; for example, reference 100 at position 110 gives
                // 9.
                int off = iidx - reference - 1;
                // Different prefixes can share a slot, so the three bytes are compared before the
                // match is trusted.
                if (reference >= 0 && off < MAX_OFF
                    && input[reference] == input[iidx]
                    && input[reference + 1] == input[iidx + 1]
                    && input[reference + 2] == input[iidx + 2])
                {
                    // Bounded by both the input's end and the format's longest match. Since
                    // reference is before iidx, the comparison never reads past the input.
                    int maxLen = Math.Min(inputLength - iidx, MAX_REF);
                    int len = 3;
                    while (len < maxLen && input[reference + len] == input[iidx + len])
                    {
                        len++;
                    }
                    // Room for up to three bytes: control, optional extra length, and distance.
                    if (oidx + 3 > outputLength)
                    {
                        return 0;
                    }
                    if (lit > 0)
                    {
                        // The open literal run is closed before the reference is written.
                        output[ctrlIdx] = (byte)(lit - 1);
                        lit = 0;
                    }

                    int code = len - 2;
                    if (code < 7)
                    {
                        // For example, a length of 5 gives code 3, and the control byte is (off >>
                        // 8) + 96.
                        output[oidx++] = (byte)((off >> 8) + (code << 5));
                    }
                    else
                    {
                        // For example, a length of 10 gives code 8: the top bits hold 7 and the
                        // extra byte holds 1.
                        output[oidx++] = (byte)((off >> 8) + (7 << 5));
                        output[oidx++] = (byte)(code - 7);
                    }
                    output[oidx++] = (byte)off;
                    // Positions inside a match are skipped without being hashed.
                    iidx += len;
                }
                else
                {
                    // Opening a run needs a slot for its control byte as well as the literal.
                    if (oidx + (lit == 0 ? 2 : 1) > outputLength)
                    {
                        return 0;
                    }
                    if (lit == 0)
                    {
                        ctrlIdx = oidx++;
                    }
                    output[oidx++] = input[iidx++];
                    lit++;
                    // After 32 literals the run is closed with control 31, and the next literal
                    // opens a new run.
                    if (lit == MAX_LIT)
                    {
                        output[ctrlIdx] = (byte)(lit - 1);
                        lit = 0;
                    }
                }
            }
            // Closes a literal run still open at the end of the input.
            if (lit > 0)
            {
                output[ctrlIdx] = (byte)(lit - 1);
            }
            return oidx;
        }

        public static int Decompress(byte[] input, int inputLength, byte[] output, int outputLength)
        {
            int iidx = 0;
            int oidx = 0;
            while (iidx < inputLength)
            {
                int ctrl = input[iidx++];
                if (ctrl < MAX_LIT)
                {
                    // For example, control 4 is followed by 5 literal bytes.
                    ctrl++;
                    if (oidx + ctrl > outputLength || iidx + ctrl > inputLength)
                    {
                        return 0;
                    }
                    Array.Copy(input, iidx, output, oidx, ctrl);
                    iidx += ctrl;
                    oidx += ctrl;
                }
                else
                {
                    int len = ctrl >> 5;
                    // The distance is the low five bits times 256, plus the next byte, plus one.
                    int reference = oidx - ((ctrl & 0x1f) << 8) - 1;
                    if (len == 7)
                    {
                        if (iidx >= inputLength)
                        {
                            return 0;
                        }
                        len += input[iidx++];
                    }
                    if (iidx >= inputLength)
                    {
                        return 0;
                    }
                    reference -= input[iidx++];
                    // For example, control 64 gives length 2 and high bits 0. A next byte of 3
                    // puts reference 4 back, and 4 bytes are copied.
                    len += 2;
                    // A negative reference points before the start of the output.
                    if (oidx + len > outputLength || reference < 0)
                    {
                        return 0;
                    }
                    // Copies byte by byte so an overlapping reference repeats bytes as it writes
                    // them. A distance of 1 with length 5 writes the last byte five more times.
                    for (int i = 0; i < len; i++)
                    {
                        output[oidx++] = output[reference++];
                    }
                }
            }
            return oidx;
        }
    }
}
