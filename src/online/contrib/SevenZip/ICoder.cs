using System.IO;

namespace online.contrib.SevenZip
{
    /// <summary>
    /// Property ids passed to SetCoderProperties; DefaultProp is 0 and the rest follow in order.
    /// </summary>
    public enum CoderPropID
    {
        DefaultProp = 0,

        DictionarySize,

        UsedMemorySize,

        Order,

        BlockSize,

        PosStateBits,

        LitContextBits,

        LitPosBits,

        NumFastBytes,

        MatchFinder,

        MatchFinderCycles,

        NumPasses,

        Algorithm,

        NumThreads,
        
        EndMarker
    }

    /// <summary>
    /// The ICoder interface
    /// </summary>
    public interface ICoder
    {
        /// <summary>
        /// Code method
        /// </summary>
        /// <param name="inStream">Input Stream</param>
        /// <param name="outStream">Output Stream</param>
        /// <param name="inSize">Input Size. -1 if unknown.</param>
        /// <param name="outSize">Output Size. -1 if unknown.</param>
        /// <param name="progress">Callback progress reference.</param>
        void Code(Stream inStream, Stream outStream,
            long inSize, long outSize, ICodeProgress progress);
    };

    /// <summary>
    /// The propIDs and properties arrays are matched by position.
    /// </summary>
    public interface ISetCoderProperties
    {
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    };

    public interface IWriteCoderProperties
    {
        void WriteCoderProperties(Stream outStream);
    }

    /// <summary>
    /// Takes the raw property bytes to configure decoding.
    /// </summary>
    public interface ISetDecoderProperties
    {
        void SetDecoderProperties(byte[] properties);
    }

    /// <summary>
    /// Called with the byte counts processed so far on input and output.
    /// </summary>
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    };
}
