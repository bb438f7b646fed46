using System.IO;

namespace online.contrib.SevenZip.Compression.LZ
{
    /// <summary>
    /// The IInWindowStream interface
    /// </summary>
    internal interface IInWindowStream
    {
        /// <summary>
        /// Sets the stream
        /// </summary>
        /// <param name="inStream">The input stream</param>
        void SetStream(System.IO.Stream inStream);

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Init();

        /// <summary>
        /// Releases the stream.
        /// </summary>
        void ReleaseStream();

        /// <summary>
        /// Gets the index byte.
        /// </summary>
        /// <param name="index">The index value.</param>
        /// <returns>Byte value at the specified index.</returns>
        byte GetIndexByte(int index);
        /// <summary>
        /// Reads a match length at an index for a given distance, capped by limit.
        /// </summary>
        uint GetMatchLen(int index, uint distance, uint limit);
        /// <summary>
        /// Number of bytes still available in the window.
        /// </summary>
        uint GetNumAvailableBytes();
    }

    /// <summary>
    /// The IMatchFinder interface
    /// </summary>
    internal interface IMatchFinder : IInWindowStream
    {
        /// <summary>
        /// Creates a new instance of the MatchFinder.
        /// </summary>
        void Create(uint historySize, uint keepAddBufferBefore, uint matchMaxLen, uint keepAddBufferAfter);
        /// <summary>
        /// Fills the distances array and returns a count as a uint.
        /// </summary>
        uint GetMatches(uint[] distances);
        /// <summary>
        /// Moves ahead by num positions.
        /// </summary>
        void Skip(uint num);
    }
}
