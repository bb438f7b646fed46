using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace TalviNia
{
    /// <summary>
    /// Saves data objects to files under persistentDataPath and loads them back. A file holds the
    /// object's public fields and properties as JSON (objects as dictionaries, collections as
    /// arrays, enums by name, dates as text), LZF-compressed behind a header of format version and
    /// length. Loading hands the decoded dictionary to the object's OnLoadPersistentData.
    /// SaveObjectAsync keeps the data in a cache that is written at the end of the frame, or by
    /// SaveCachedData; FlushCache drops what the cache holds unwritten.
    /// </summary>
    public class PersistenceManager : Singleton<PersistenceManager>
    {
        /// <summary>
        /// An object whose saved data can be loaded back into it.
        /// </summary>
        public interface IPersistentDataObject
        {
            void OnLoadPersistentData(object data, int version);
        }

        /// <summary>
        /// Thrown by an object that finds its saved data in an older format; the load then fails
        /// and the object keeps its defaults.
        /// </summary>
        public class OldVersionException : Exception
        {
            public OldVersionException(float version, float expectedVersion)
                : base(string.Format("saved data version {0}, expected {1}", version, expectedVersion))
            {
            }
        }

        public const int FILE_VERSION = 1;

        private Dictionary<string, byte[]> m_cache = new Dictionary<string, byte[]>();

        public string GetPath()
        {
            return Application.persistentDataPath + "/";
        }

        public void SaveObject(string path, IPersistentDataObject obj)
        {
            m_cache.Remove(path);
            File.WriteAllBytes(path, Encode(obj));
        }

        public void SaveObjectAsync(string path, IPersistentDataObject obj, Action onComplete)
        {
            m_cache[path] = Encode(obj);
            StartCoroutine(WriteAtEndOfFrame(path, onComplete));
        }

        public void SaveCachedData()
        {
            foreach (KeyValuePair<string, byte[]> entry in m_cache)
            {
                File.WriteAllBytes(entry.Key, entry.Value);
            }
            m_cache.Clear();
        }

        public void FlushCache()
        {
            m_cache.Clear();
        }

        /// <summary>
        /// False when there is no saved data at path, it can't be read, or the object refuses it
        /// as an old version.
        /// </summary>
        public bool LoadObject(string path, IPersistentDataObject obj)
        {
            byte[] bytes;
            if (!m_cache.TryGetValue(path, out bytes))
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                bytes = File.ReadAllBytes(path);
            }

            int version;
            object data = Decode(bytes, out version);
            if (data == null)
            {
                GARLETORDebug.LogError("PersistenceManager: can't read " + path);
                return false;
            }
            try
            {
                obj.OnLoadPersistentData(data, version);
            }
            catch (OldVersionException e)
            {
                GARLETORDebug.LogError("PersistenceManager: " + path + ": " + e.Message);
                return false;
            }
            return true;
        }

        private IEnumerator WriteAtEndOfFrame(string path, Action onComplete)
        {
            yield return new WaitForEndOfFrame();
            byte[] bytes;
            if (m_cache.TryGetValue(path, out bytes))
            {
                File.WriteAllBytes(path, bytes);
                m_cache.Remove(path);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private static byte[] Encode(IPersistentDataObject obj)
        {
            byte[] json = Encoding.UTF8.GetBytes(JsonFx.Json.JsonWriter.Serialize(obj));
            byte[] compressed = new byte[json.Length + json.Length / 16 + 64];
            int length = new LZF().Compress(json, json.Length, compressed, compressed.Length);

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(FILE_VERSION);
            writer.Write(json.Length);
            writer.Write(compressed, 0, length);
            writer.Flush();
            return stream.ToArray();
        }

        private static object Decode(byte[] bytes, out int version)
        {
            version = 0;
            if (bytes.Length < 8)
            {
                return null;
            }
            BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
            version = reader.ReadInt32();
            int length = reader.ReadInt32();
            byte[] compressed = reader.ReadBytes(bytes.Length - 8);
            if (length < 0)
            {
                return null;
            }
            byte[] json = new byte[length];
            if (LZF.Decompress(compressed, compressed.Length, json, length) != length)
            {
                return null;
            }
            return JsonFx.Json.JsonReader.Deserialize(Encoding.UTF8.GetString(json));
        }
    }
}
