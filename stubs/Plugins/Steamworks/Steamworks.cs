// Stand-in for Steamworks.NET, written for this project from its callers: not the library's
// code. Nothing calls the Steam API; the game's callback structs name these types only.
using System;

namespace Steamworks
{
    /// <summary>
    /// Marks a struct as the callback with that number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct)]
    public class CallbackIdentityAttribute : Attribute
    {
        public int Identity { get; private set; }

        public CallbackIdentityAttribute(int callbackNum)
        {
            Identity = callbackNum;
        }
    }

    /// <summary>
    /// The result of a Steam call.
    /// </summary>
    public enum EResult
    {
    }

    /// <summary>
    /// The result of a broadcast upload.
    /// </summary>
    public enum EBroadcastUploadResult
    {
    }

    /// <summary>
    /// The result of a file signature check.
    /// </summary>
    public enum ECheckFileSignature
    {
    }
}
