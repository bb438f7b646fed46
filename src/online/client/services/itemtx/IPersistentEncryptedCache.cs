namespace online.client.services.itemtx
{
    /// <summary>
    /// Interface provider for persistent cache
    /// 
    /// The Save() operation  stores value T in the Persistent cache with a
    /// specified userId and key value. The Load() operation will return return
    /// value T stored in the cache with the specified key and userId.
    /// 
    /// The implementation of this cache will handle encryption and signing
    /// of the keys and the data
    /// </summary>
    public interface IPersistentEncryptedCache
    {
        /// <summary>
        /// Entries are per user: the same key under another userId is a different entry.
        /// </summary>
        void Save<T>(long userId, string key, T data);
        /// <summary>
        /// Load with the same T that was used when that key was saved.
        /// </summary>
        T Load<T>(long userId, string key);
    }
}
