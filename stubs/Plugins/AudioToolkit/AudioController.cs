// Stand-in for the Audio Toolkit (AudioController), written for this project from its callers:
// not the library's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component of which the scene holds one: Instance finds it, and it is forgotten when
/// destroyed.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = Object.FindObjectOfType(typeof(T)) as T;
            }
            return s_instance;
        }
    }

    public static bool DoesInstanceExist()
    {
        return s_instance != null;
    }

    protected virtual void Awake()
    {
        s_instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}

/// <summary>
/// Plays named audio items, grouped in categories with a volume, and a music playlist. Each
/// sound plays on its own AudioObject, which reports when it has played through; nothing is
/// heard.
/// </summary>
public class AudioController : SingletonMonoBehaviour<AudioController>
{
    public AudioCategory[] AudioCategories = new AudioCategory[0];

    private Dictionary<string, AudioItem> mItems = new Dictionary<string, AudioItem>();
    private List<AudioObject> mPlaying = new List<AudioObject>();
    private List<string> mPlaylist = new List<string>();
    private int mPlaylistIndex = -1;
    private AudioObject mMusic;

    protected override void Awake()
    {
        base.Awake();
        InitializeAudioItems();
    }

    /// <summary>
    /// Indexes every category's items by name, after items were added.
    /// </summary>
    public void InitializeAudioItems()
    {
        mItems.Clear();
        foreach (AudioCategory category in AudioCategories)
        {
            foreach (AudioItem item in category.AudioItems)
            {
                item.category = category;
                mItems[item.Name] = item;
            }
        }
    }

    /// <summary>
    /// Drops the objects of sounds that are over; there is no pool to refill.
    /// </summary>
    public void RefreshPoolableObjects()
    {
        mPlaying.RemoveAll(delegate(AudioObject obj) { return obj == null; });
    }

    internal void Forget(AudioObject obj)
    {
        mPlaying.Remove(obj);
        if (mMusic == obj)
        {
            mMusic = null;
        }
    }

    public static AudioObject Play(string audioID)
    {
        return Play(audioID, Vector3.zero, null);
    }

    public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj)
    {
        AudioController controller = Instance;
        AudioItem item;
        if (controller == null || audioID == null || !controller.mItems.TryGetValue(audioID, out item))
        {
            Debug.LogWarning("Audio item with name '" + audioID + "' does not exist");
            return null;
        }
        GameObject go = new GameObject("AudioObject");
        go.transform.position = worldPosition;
        if (parentObj != null)
        {
            go.transform.parent = parentObj;
        }
        go.AddComponent<AudioSource>();
        AudioObject obj = go.AddComponent<AudioObject>();
        obj.Begin(item);
        controller.mPlaying.Add(obj);
        return obj;
    }

    public static bool IsValidAudioID(string audioID)
    {
        AudioController controller = Instance;
        return controller != null && audioID != null && controller.mItems.ContainsKey(audioID);
    }

    /// <summary>
    /// Stops every sound of the item; true if one was playing.
    /// </summary>
    public static bool Stop(string audioID)
    {
        AudioController controller = Instance;
        if (controller == null)
        {
            return false;
        }
        bool stopped = false;
        foreach (AudioObject obj in controller.mPlaying.ToArray())
        {
            if (obj != null && obj.audioID == audioID)
            {
                obj.Stop();
                stopped = true;
            }
        }
        return stopped;
    }

    public static AudioCategory GetCategory(string name)
    {
        AudioController controller = Instance;
        if (controller == null)
        {
            return null;
        }
        foreach (AudioCategory category in controller.AudioCategories)
        {
            if (category.Name == name)
            {
                return category;
            }
        }
        return null;
    }

    /// <summary>
    /// A new item of one clip in the category; InitializeAudioItems makes it playable.
    /// </summary>
    public static AudioItem AddToCategory(AudioCategory category, AudioClip audioClip, string audioID)
    {
        AudioItem item = new AudioItem();
        item.Name = audioID;
        item.clip = audioClip;
        item.category = category;
        AudioItem[] items = new AudioItem[category.AudioItems.Length + 1];
        category.AudioItems.CopyTo(items, 0);
        items[items.Length - 1] = item;
        category.AudioItems = items;
        return item;
    }

    public static void SetMusicPlaylist(string[] playlist)
    {
        AudioController controller = Instance;
        if (controller != null)
        {
            controller.mPlaylist = new List<string>(playlist);
            controller.mPlaylistIndex = -1;
        }
    }

    public static void ClearPlaylist()
    {
        SetMusicPlaylist(new string[0]);
    }

    /// <summary>
    /// Plays the playlist from its first track, in place of any music playing.
    /// </summary>
    public static AudioObject PlayMusicPlaylist()
    {
        AudioController controller = Instance;
        if (controller == null)
        {
            return null;
        }
        controller.mPlaylistIndex = -1;
        return PlayNextMusicOnPlaylist();
    }

    /// <summary>
    /// Plays the playlist's next track (after the last, the first again) as the music.
    /// </summary>
    public static AudioObject PlayNextMusicOnPlaylist()
    {
        AudioController controller = Instance;
        if (controller == null || controller.mPlaylist.Count == 0)
        {
            return null;
        }
        StopMusic();
        controller.mPlaylistIndex = (controller.mPlaylistIndex + 1) % controller.mPlaylist.Count;
        controller.mMusic = Play(controller.mPlaylist[controller.mPlaylistIndex]);
        return controller.mMusic;
    }

    public static AudioObject GetCurrentMusic()
    {
        AudioController controller = Instance;
        return controller != null ? controller.mMusic : null;
    }

    public static void StopMusic()
    {
        AudioObject music = GetCurrentMusic();
        if (music != null)
        {
            music.Stop();
        }
    }

    public static void PauseMusic()
    {
        AudioObject music = GetCurrentMusic();
        if (music != null)
        {
            music.paused = true;
        }
    }

    public static void UnpauseMusic()
    {
        AudioObject music = GetCurrentMusic();
        if (music != null)
        {
            music.paused = false;
        }
    }
}

/// <summary>
/// A named group of items sharing a volume.
/// </summary>
[System.Serializable]
public class AudioCategory
{
    public string Name = "";
    public AudioItem[] AudioItems = new AudioItem[0];

    [SerializeField] private float volume = 1f;

    public float Volume
    {
        get { return volume; }
        set { volume = Mathf.Clamp01(value); }
    }
}

/// <summary>
/// A named sound: its clip and whether it loops.
/// </summary>
[System.Serializable]
public class AudioItem
{
    public enum LoopMode
    {
        DoNotLoop,
        LoopSubitem,
        LoopSequence,
    }

    public string Name = "";
    public LoopMode Loop = LoopMode.DoNotLoop;
    public AudioClip clip;

    internal AudioCategory category;
}

/// <summary>
/// One sound playing: it lasts its clip's length (a sound without a clip is over at the next
/// frame), unless it loops, then calls completelyPlayedDelegate and destroys itself. A stopped
/// sound reports nothing.
/// </summary>
public class AudioObject : MonoBehaviour
{
    public delegate void AudioEventDelegate(AudioObject audioObject);

    public AudioEventDelegate completelyPlayedDelegate;

    internal bool paused;

    private AudioItem mItem;
    private float mTime;
    private bool mPlaying;

    public string audioID
    {
        get { return mItem != null ? mItem.Name : null; }
    }

    public AudioSource audio
    {
        get { return GetComponent<AudioSource>(); }
    }

    internal void Begin(AudioItem item)
    {
        mItem = item;
        mPlaying = true;
        AudioSource source = audio;
        source.clip = item.clip;
        source.loop = item.Loop != AudioItem.LoopMode.DoNotLoop;
        source.volume = item.category != null ? item.category.Volume : 1f;
    }

    public bool IsPlaying()
    {
        return mPlaying;
    }

    public void Stop()
    {
        if (!mPlaying)
        {
            return;
        }
        mPlaying = false;
        End();
    }

    private void Update()
    {
        if (!mPlaying || paused || mItem.Loop != AudioItem.LoopMode.DoNotLoop)
        {
            return;
        }
        mTime += Time.deltaTime;
        if (mTime >= (mItem.clip != null ? mItem.clip.length : 0f))
        {
            mPlaying = false;
            if (completelyPlayedDelegate != null)
            {
                completelyPlayedDelegate(this);
            }
            End();
        }
    }

    private void End()
    {
        AudioController controller = AudioController.Instance;
        if (controller != null)
        {
            controller.Forget(this);
        }
        Destroy(gameObject);
    }
}
