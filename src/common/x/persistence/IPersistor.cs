/*
 * Defines two byte-level storage contracts. IPersistor keys data by user id plus key, while
 * IRawPersistor uses the key alone, saves several segments under one key, and can remove entries.
 */
using System;

namespace common.x.persistence
{
    public interface IPersistor
    {
        void Save(long userId, byte[] key, byte[] data);
        byte[] Load(long userId, byte[] key);
    }

    public interface IRawPersistor
    {
        void Save(byte[] key, params ArraySegment<byte>[] values);
        byte[] Load(byte[] key);
        void Remove( byte[] key );
    }
}
