/*
 * Plays sound effects and music through AudioController and indexes the AudioObjects it plays by
 * tag, by status instance id, and by the GameObject whose death should silence them. Sound alter
 * instances, pooled per type, are attached to those objects: ApplyGlobalSoundAlter links an alter
 * to objects already playing under its tags, and PlaySFX links each new object to the active
 * alters that share its tags. StopSoundEffect, StopSoundAlter, StatusExpired and OnUnloadScene
 * undo these links. Music runs from a stack of triggers whose first entry is current. Initialize
 * must run before any music trigger is added, and Update ticks the alters and plays queued
 * effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// The main controller for Audio functionality
    /// </summary>
    [RequireComponent(typeof(RulesHandle))]
    public class AudioManager : Singleton<AudioManager>, TransitionListener
    {
        #region private members

        private AudioObject m_musicObjectPlaying;
        /// <summary>
        /// Kept equal to m_activeSoundAlters.Count. Update and StopSoundEffect index the list up to
        /// this count, so every add or remove must change both.
        /// </summary>
        private int m_activeSoundAltersCount;
        /// <summary>
        /// Index 0 holds the trigger whose playlist is current, and lower entries resume as the
        /// ones above are removed. The list is null until Initialize runs.
        /// </summary>
        private List<Rules.MusicTrigger> m_musicTriggerStack;
        private RulesHandle m_rulesHandle;
        /// <summary>
        /// Set when a trigger's playlist is installed. The next successful PlayMusicPlaylist tags
        /// the music object with this trigger's tags and then clears it.
        /// </summary>
        private Rules.MusicTrigger m_currentMusicTrigger;
        #endregion

        public bool stopLoopingMusic;
        /// <summary>
        /// Holds the last trigger passed to AddMusicTrigger. MusicCompletelyPlayed reads its
        /// playlist to decide when to pause.
        /// </summary>
        public Rules.MusicTrigger currentMusic;
        #region tracking members

        private List<AudioObject> m_activeAudioObjects = new List<AudioObject>();
        private Dictionary<int, List<AudioObject>> m_audioObjectsByStatusID = new Dictionary<int, List<AudioObject>>();
        private Dictionary<string, List<AudioObject>> m_audioObjectbyTags = new Dictionary<string, List<AudioObject>>();
        private Dictionary<int, List<SoundAlterInstance>> m_soundAltersByStatusID = new Dictionary<int, List<SoundAlterInstance>>();
        private Dictionary<string, List<SoundAlterInstance>> m_soundAltersByTags = new Dictionary<string, List<SoundAlterInstance>>();
        private List<SoundAlterInstance> m_activeSoundAlters = new List<SoundAlterInstance>();
        /// <summary>
        /// Created here as well as in Initialize, so stopped alters are queued for reuse even when
        /// pooling is not enabled. Only the enabled path pre-fills the queues.
        /// </summary>
        private Dictionary<string, Queue<SoundAlterInstance>> m_soundAlterPoolByType = new Dictionary<string, Queue<SoundAlterInstance>>();
        /// <summary>
        /// Objects played by killOnDeath triggers, grouped by the GameObject they were played on,
        /// until KillOnDeath runs for that GameObject.
        /// </summary>
        private Dictionary<GameObject, List<AudioObject>> killOnDeathLookup = new Dictionary<GameObject, List<AudioObject>>();
        /// <summary>
        /// Active alters attached by tag to the playlist's music object; emptied each time a
        /// playlist starts.
        /// </summary>
        public List<SoundAlterInstance> currentActiveMusicAlters = new List<SoundAlterInstance>();

        private UnityEngine.Object m_currentAudioController;

        #endregion

        public RulesHandle RulesHandle
        {
            get { return m_rulesHandle; }
        }

        /// <summary>
        /// Example: with three alter type names and a prebuffered count of 4, twelve instances are
        /// built up front, four in each type's queue.
        /// </summary>
        public void Initialize(bool soundAlterPoolEnabled, int prebufferedAlterPoolCount)
        {
            m_rulesHandle = this.gameObject.GetComponent<RulesHandle>();
            var status = Rules.RulesManager.instance.GetByName<Rules.Status>("AudioManager", false);
            if (status != null)
                m_rulesHandle.RulesMixin.AddStatus(status, gameObject, gameObject, -1);
            
            m_musicTriggerStack = new List<Rules.MusicTrigger>();
            
            if (soundAlterPoolEnabled)
            {
                m_soundAlterPoolByType = new Dictionary<string, Queue<SoundAlterInstance>>();
                var namesList = SoundAlterInstance.SoundAlterTypes.GetTypeNameList();
                foreach (var sa in namesList)
                {
                    if (!m_soundAlterPoolByType.ContainsKey(sa))
                        m_soundAlterPoolByType.Add(sa, new Queue<SoundAlterInstance>());
                    for (int i = 0; i < prebufferedAlterPoolCount; i++)
                    {
                        var sai = CreateSoundAlterInstance(sa);                        
                        m_soundAlterPoolByType[sa].Enqueue(sai);
                    }
                }
            }
            
            TransitionManager.Instance.Register(this);
        }

        public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
        {
            return TransitionManager.AsyncLoadOp.NoOp;
        }

        public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
        {
            return TransitionManager.AsyncLoadOp.NoOp;
        }

        public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
        {
            m_audioObjectsByStatusID.Clear();

            m_audioObjectbyTags.Clear();

            // The tag and status indexes are cleared first, so each StopSoundEffect below finds
            // nothing to remove there. The copy is iterated because StopSoundEffect removes from
            // the active list.
            var tmp_m_activeAudioObjects = m_activeAudioObjects.ToArray();
            m_activeAudioObjects.Clear();
            foreach (var audioObject in tmp_m_activeAudioObjects)
            {
                StopSoundEffect(audioObject);
            }

            if (AudioController.DoesInstanceExist())
            AudioController.Instance.RefreshPoolableObjects();
            
            return TransitionManager.AsyncLoadOp.NoOp;
        }

        /// <summary>
        /// When the requested name matches the current controller's name, the controller is kept.
        /// Otherwise the old instance is destroyed at once, and the prefab is fetched through
        /// AssetManager, instantiated and kept across scene loads.
        /// </summary>
        public void InstantiateAudioControllerPrefab(string name, string path)
        {
            const bool USE_PREFAB = true;

            if (m_currentAudioController != null)
            {
                if (USE_PREFAB && name.Equals(UnityObjectNameCache.GetName(m_currentAudioController)))
                    return;

                UnityEngine.Object.DestroyImmediate(m_currentAudioController);
            }

            UnityEngine.Object obj = AssetManager.Instance.GetAsset(name, path);

            if (obj != null)
            {
                m_currentAudioController = UnityEngine.Object.Instantiate(obj) as UnityEngine.Object;
            }
            else
            {
                GARLETORDebug.LogError("<!> Object is null. Unable to get asset " + name + " from Assetmanager, so cannot set current audio controller from it.");
            }

            UnityEngine.Object.DontDestroyOnLoad(m_currentAudioController);
        }

        /// <summary>
        /// Plays the sound trigger of that name.
        /// </summary>
        public void PlaySFX(string sfxName, Transform target = null, Rules.StatusInstance si = null, List<Rules.SoundAlter> localAlters = null)
        {
            // A lookup that yields null is passed on, and the overload then returns null without
            // playing anything.
            var trigger = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>(sfxName, true);
            PlaySFX(trigger, target, si, localAlters);
        }

        /// <summary>
        /// Holds the arguments of one deferred PlaySFX call until Update plays it.
        /// </summary>
        public class SFXQueueEntry
        {
            public Rules.SFXTrigger _sfxTrigger;
            public Transform _target;
            public Rules.StatusInstance _si;
            public List<Rules.SoundAlter> _localAlters;
            public SFXQueueEntry(Rules.SFXTrigger sfxTrigger, Transform target, Rules.StatusInstance si, List<Rules.SoundAlter> localAlters)
            {
                _sfxTrigger = sfxTrigger;
                _target = target;
                _si = si;
                _localAlters = localAlters;
            }
        }

        List<SFXQueueEntry> m_sfxQueue = new List<SFXQueueEntry>();

        /// <summary>
        /// Caps how many queued effects each Update plays; int.MaxValue drains the whole queue
        /// every frame. Example: with five entries queued and a cap of 2, the first two play and
        /// three remain for the next frame.
        /// </summary>
        int m_numNewSFXPerFrame = int.MaxValue;

        /// <summary>
        /// Nothing plays until an Update runs while an AudioController instance exists; entries
        /// then play in the order they were queued.
        /// </summary>
        public void QueueSFX(Rules.SFXTrigger sfxTrigger, Transform target = null, Rules.StatusInstance si = null, List<Rules.SoundAlter> localAlters = null)
        {
            SFXQueueEntry f_entry = new SFXQueueEntry(sfxTrigger, target, si, localAlters);
            m_sfxQueue.Add(f_entry);
        }
        
        /// <summary>
        /// Returns null, with nothing registered, when the trigger is null, has no sfx id, or
        /// AudioController.Play yields no object.
        /// </summary>
        public AudioObject PlaySFX(Rules.SFXTrigger sfxTrigger, Transform target = null, Rules.StatusInstance si = null, List<Rules.SoundAlter> localAlters = null)
        {
            AudioObject obj = null;

            if (sfxTrigger != null)
            {
                if (string.IsNullOrEmpty(sfxTrigger.sfx))
                {
                    GARLETORDebug.LogError("<b><color=lime>PlaySFX called with a null or empty audioID parameter</color></b>");
                    return null;
                }

                // Without a target the sound plays at the manager's position, and killOnDeath then
                // keys on the manager's own GameObject.
                if (target == null)
                {
                    target = gameObject.transform;
                }

                // Only triggers marked parent make the sound follow its target.
                Transform parentTransform = sfxTrigger.parent ? target : null;                

                obj = AudioController.Play(sfxTrigger.sfx, target.position, parentTransform);

                if (null == obj)
                    return null;
                
                obj.audio.spatialBlend = sfxTrigger.spatialBlend;
                // Sounds that don't follow their target are kept under this manager.
                obj.transform.parent = parentTransform != null ? parentTransform : transform;
                AudioLowPassFilter lowPassFilter = obj.GetComponent<AudioLowPassFilter>();

                // Every played object carries a low-pass filter, which is left disabled at the end
                // of this method.
                if (lowPassFilter == null)
                {
                    lowPassFilter = obj.gameObject.AddComponent<AudioLowPassFilter>();
                }

                m_activeAudioObjects.Add(obj);
                foreach (string tag in sfxTrigger.tags)
                {
                    if (!m_audioObjectbyTags.ContainsKey(tag))
                        m_audioObjectbyTags.Add(tag, new List<AudioObject>());

                    m_audioObjectbyTags[tag].Add(obj);

                    if (m_soundAltersByTags.ContainsKey(tag))
                    {
                        foreach (SoundAlterInstance alterInstance in m_soundAltersByTags[tag])
                        {
                            // Alters listed under the tag but absent from the active list are
                            // skipped.
                            if (!m_activeSoundAlters.Contains(alterInstance))
                                continue;

                            alterInstance.AddTarget(obj);
                        }
                    }
                }
                
                // Local alters apply only to this object: each one gets a pooled or new instance,
                // which is started, counted as active and given this object as its target.
                if (localAlters != null && localAlters.Count > 0)
                {
                    List <SoundAlterInstance> sais = new List<SoundAlterInstance>();
                    foreach (var a in localAlters)
                    {
                        var sai = GetOrCreateAlterInstance(a);
                        sai.Start();
                        m_activeSoundAltersCount++;
                        m_activeSoundAlters.Add(sai);
                        sai.AddTarget(obj);
                        sais.Add(sai);
                    }
                    // StopSoundEffect removes this entry when the sound completes or is stopped,
                    // before a pooled object is reused.
                    m_localAltersByAudioObjectID.Add(obj.GetInstanceID(), sais);
                }

                // Grouping by status id lets StatusExpired stop these objects when the status
                // ends.
                if (null != si)
                {
                    if (!m_audioObjectsByStatusID.ContainsKey(si.id))
                        m_audioObjectsByStatusID.Add(si.id, new List<AudioObject>());

                    m_audioObjectsByStatusID[si.id].Add(obj);
                    // One that completes before its status expires releases its local alters then.
                    obj.completelyPlayedDelegate += StopSoundEffect;
                }
                else
                {
                    //For music and other SFXs which 
                    //don't play for the duration of a status
                    obj.completelyPlayedDelegate += StopSoundEffect;
                }

                if (sfxTrigger.killOnDeath)
                {
                    var tg = target.gameObject;
                    if (!killOnDeathLookup.ContainsKey(tg))
                        killOnDeathLookup.Add(tg, new List<AudioObject>());

                    killOnDeathLookup[tg].Add(obj);
                }

                lowPassFilter.enabled = false;
            }
            
            return obj;
        }

        /// <summary>
        /// Stops the object and removes it from the active list, from every tag list (emptied lists
        /// are kept) and from every active alter's targets, then stops the alters recorded as local
        /// to it. The status and kill-on-death lists are left to StatusExpired and KillOnDeath.
        /// </summary>
        public void StopSoundEffect(AudioObject audioObject)
        {
            if (audioObject == null)
            {
                return;
            }

            audioObject.Stop();
            m_activeAudioObjects.Remove(audioObject);
            foreach (var tag in m_audioObjectbyTags.Values)
            {
                tag.Remove(audioObject);
            }

            for (int counter=0;counter < m_activeSoundAltersCount; counter++)
            {
                m_activeSoundAlters[counter].RemoveTarget(audioObject);
            }

            var iid = audioObject.GetInstanceID();
            if (m_localAltersByAudioObjectID.ContainsKey(iid))
            {
                List<SoundAlterInstance> list = m_localAltersByAudioObjectID[iid];
                foreach (var l in list)
                {
                    StopSoundAlter(l);
                }
                m_localAltersByAudioObjectID.Remove(iid);
            }
        }

        SoundAlterInstance CreateSoundAlterInstance(string type)
        {
            SoundAlterInstance sai = null;
            var ci = SoundAlterInstance.SoundAlterTypes.GetConstructor(type);
            // An empty argument array is passed, so each alter type's constructor must take no
            // parameters.
            sai = ci.Invoke(new Type[0]) as SoundAlterInstance;
            return sai;
        }

        /// <summary>
        /// Takes a queued instance of the definition's type when one is available and otherwise
        /// builds one. Either way the definition is bound with ReuseInstance and ResetInstance is
        /// called before the caller starts the instance.
        /// </summary>
        SoundAlterInstance GetOrCreateAlterInstance(Rules.SoundAlter definition)
        {
            SoundAlterInstance sai = null;
            if (string.IsNullOrEmpty(definition.type))
            {
                GARLETORDebug.LogError(definition.name + " is trying to be used without defining a type!");
            }

            if (m_soundAlterPoolByType != null && m_soundAlterPoolByType.ContainsKey(definition.type)
                && m_soundAlterPoolByType[definition.type].Count > 0)
            {
                sai = m_soundAlterPoolByType[definition.type].Dequeue() as SoundAlterInstance;
            }
            else
            {
                sai = CreateSoundAlterInstance(definition.type);
            }
            sai.ReuseInstance(definition);
            sai.ResetInstance();
            return sai;
        }

        /// <summary>
        /// Keyed by AudioObject instance id; each list holds the local alters that PlaySFX created
        /// for that object.
        /// </summary>
        private Dictionary<int, List<SoundAlterInstance>> m_localAltersByAudioObjectID 
            = new Dictionary<int, List<SoundAlterInstance>>();

        /// <summary>
        /// Objects that start later pick the alter up in PlaySFX through m_soundAltersByTags.
        /// Example: an alter with affectedTags ["combat"], applied while two objects are tagged
        /// "combat", targets both of them at once.
        /// </summary>
        public void ApplyGlobalSoundAlter(Rules.SoundAlter alter, Rules.StatusInstance si)
        {
            var sai = GetOrCreateAlterInstance(alter);

            sai.Start();
            m_activeSoundAltersCount++;
            m_activeSoundAlters.Add(sai);

            foreach (var t in alter.affectedTags)
            {
                if (!m_soundAltersByTags.ContainsKey(t))
                    m_soundAltersByTags.Add(t, new List<SoundAlterInstance>());

                m_soundAltersByTags[t].Add(sai);

                if (m_audioObjectbyTags.ContainsKey(t))
                {
                    foreach (var a in m_audioObjectbyTags[t])
                    {
                        sai.AddTarget(a);
                    }
                }
            }

            // Grouping by status id lets StatusExpired stop the alter when the status ends.
            // Without a status, the alter runs until it is stopped directly, by tag or by
            // StopAllSoundAlters.
            if (null != si)
            {
                if (!m_soundAltersByStatusID.ContainsKey(si.id))
                    m_soundAltersByStatusID.Add(si.id, new List<SoundAlterInstance>());

                m_soundAltersByStatusID[si.id].Add(sai);
            }
        }

        /// <summary>
        /// Stops, resets and returns the instance to the pool, and keeps the active count in step
        /// with the list. An instance already stopped is left as it is.
        /// </summary>
        public void StopSoundAlter(SoundAlterInstance alterInstance)
        {
            if (!m_activeSoundAlters.Contains(alterInstance))
                return;

            alterInstance.Stop();
            alterInstance.ResetInstance();
            m_activeSoundAltersCount--;
            m_activeSoundAlters.Remove(alterInstance);

            // Tag lists are searched by instance, so a local alter that was never registered under
            // its tags finds nothing to remove. Status groupings are not touched here.
            foreach (var t in alterInstance.Definition.affectedTags)
            {
                if (m_soundAltersByTags.ContainsKey(t))
                    m_soundAltersByTags[t].Remove(alterInstance);
            }

            // The instance joins the queue for its definition's type, where
            // GetOrCreateAlterInstance can hand it out again.
            if (m_soundAlterPoolByType != null)
            {
                var type = alterInstance.Definition.type;
                if (!m_soundAlterPoolByType.ContainsKey(type))
                    m_soundAlterPoolByType.Add(type, new Queue<SoundAlterInstance>());
                m_soundAlterPoolByType[type].Enqueue(alterInstance);
            }
        }

        public void StopSoundAlterByTag(string affectedTag)
        {
            if (m_soundAltersByTags.ContainsKey(affectedTag))
            {
                // A copy is iterated because StopSoundAlter removes each instance from this same
                // tag list.
                var alters = m_soundAltersByTags[affectedTag].ToArray();
                for (int i = 0; i < alters.Length; i++)
                {
                    StopSoundAlter(alters[i]);
                }
            }
        }

        public void StopAllSoundAlters()
        {
            // A copy is iterated because StopSoundAlter removes each instance from the active
            // list. The clears afterwards also drop status groupings and emptied tag lists.
            var alters = m_activeSoundAlters.ToArray();
            for (int counter = 0; counter < alters.Length; counter++)
            {
                StopSoundAlter(alters[counter]);
            }

            m_soundAltersByStatusID.Clear();
            m_soundAltersByTags.Clear();
            m_activeSoundAlters.Clear();
            m_activeSoundAltersCount = 0;
        }

        public void StatusExpired(Rules.StatusInstance statusInstance)
        {
            // The loops index with counts taken first. StopSoundEffect and StopSoundAlter do not
            // remove from the status lists, so the indexes stay valid. The effect entry is removed
            // afterwards, but the alter entry is only emptied and its key stays.
            int statusInstanceId = statusInstance.id;

            if (m_audioObjectsByStatusID.ContainsKey(statusInstanceId))
            {
                int count = m_audioObjectsByStatusID[statusInstanceId].Count;
                for (int i = 0; i < count; i++)
                {
                    StopSoundEffect(m_audioObjectsByStatusID[statusInstanceId][i]);
                }

                m_audioObjectsByStatusID[statusInstanceId].Clear();
                m_audioObjectsByStatusID.Remove(statusInstanceId);
            }

            if (m_soundAltersByStatusID.ContainsKey(statusInstanceId))
            {
                int count = m_soundAltersByStatusID[statusInstanceId].Count;
                for (int i = 0; i < count; i++)
                {
                    StopSoundAlter(m_soundAltersByStatusID[statusInstanceId][i]);
                }
                m_soundAltersByStatusID[statusInstanceId].Clear();
            }
        }


        public void StopSFX(string audioID)
        {
            if (string.IsNullOrEmpty(audioID))
            {
                GARLETORDebug.LogError("StopSFX called with a null or empty audioID parameter");
                return;
            }

            // An id that fails validation is logged but still passed on to AudioController.Stop.
            if (!AudioController.IsValidAudioID(audioID))
            {
                GARLETORDebug.LogError("AudioID " + audioID + " is not valid.");
            }

            AudioController.Stop(audioID);
        }


        /// <summary>
        /// Unlike PlayMusicPlaylist, this leaves m_musicObjectPlaying, the tag index and the
        /// pending flag unchanged.
        /// </summary>
        public void PlayNextMusicOnPlaylist()
        {
            AudioObject obj = AudioController.PlayNextMusicOnPlaylist();

            if (obj != null)
            {
                obj.completelyPlayedDelegate += MusicCompletelyPlayed;
            }
        }

        /// <summary>
        /// The pending flag is cleared at the end even when no music object starts.
        /// </summary>
        public void PlayMusicPlaylist()
        {
            m_musicObjectPlaying = AudioController.PlayMusicPlaylist();

            if (m_musicObjectPlaying != null)
            {
                currentActiveMusicAlters.Clear();

                m_musicObjectPlaying.completelyPlayedDelegate += MusicCompletelyPlayed;

                // A spatial blend of 0 plays the music fully 2D, independent of where the listener
                // is.
                m_musicObjectPlaying.audio.spatialBlend = 0;
                AudioLowPassFilter lowPassFilter = m_musicObjectPlaying.GetComponent<AudioLowPassFilter>();

                if (lowPassFilter == null)
                {
                    lowPassFilter = m_musicObjectPlaying.gameObject.AddComponent<AudioLowPassFilter>();
                }

                m_musicObjectPlaying.transform.parent = gameObject.transform;

                // Tags are applied only for the trigger recorded when its playlist was set.
                // Clearing it afterwards stops later replays of the playlist from registering the
                // object again.
                if (m_currentMusicTrigger != null)
                {
                    foreach (string tag in m_currentMusicTrigger.tags)
                    {
                        if (!m_audioObjectbyTags.ContainsKey(tag))
                            m_audioObjectbyTags.Add(tag, new List<AudioObject>());

                        m_audioObjectbyTags[tag].Add(m_musicObjectPlaying);

                        if (m_soundAltersByTags.ContainsKey(tag))
                        {
                            foreach (SoundAlterInstance alterInstance in m_soundAltersByTags[tag])
                            {
                                if (!m_activeSoundAlters.Contains(alterInstance))
                                    continue;

                                alterInstance.AddTarget(m_musicObjectPlaying);
                                currentActiveMusicAlters.Add(alterInstance);
                            }
                        }
                    }
                    m_currentMusicTrigger = null;
                }               

                lowPassFilter.enabled = false;
            }

            m_IsNewMusicPlayListPending = false;
        }

        /// <summary>
        /// The trigger stack is left as it is, so a later RemoveMusicTrigger can still start the
        /// next entry.
        /// </summary>
        public void StopMusicPlaylist()
        {
            m_musicObjectPlaying = null;
            AudioController.StopMusic();
        }

        public void AddMusicTrigger(Rules.MusicTrigger musicTrigger)
        {
            currentMusic = musicTrigger;
            if (m_musicTriggerStack == null)
            {
                GARLETORDebug.LogError("Trying to add a music trigger before the m_musicTriggerStack has been created.");
                return;
            }

            if (musicTrigger == null)
            {
                GARLETORDebug.LogError("AddMusicTrigger called with a null musicTrigger parameter");
                return;
            }

            // Example: for a playlist [A, B] when the Music category already holds A, only B is
            // loaded from the "Music/" folder and added. It loops its subitem if the entry's loop
            // flag is set and does not loop otherwise.
            var category = AudioController.GetCategory("Music");
            if (category != null)
            {
                for (int i=0;i< musicTrigger.playList.Count; i++)
                {
                    bool foundIt = false;

                    for (int c = 0; c < category.AudioItems.Length; c++) 
                    {

                        if (category.AudioItems[c].Name.Equals(musicTrigger.playList[i].audioFile))
                        {
                            foundIt = true;
                            break;
                        }
                    }

                    if (!foundIt)
                    {
                        var item = AudioController.AddToCategory(category, AssetManager.Instance.GetAsset(musicTrigger.playList[i].audioFile, "Music/") as AudioClip, musicTrigger.playList[i].audioFile);
                        item.Loop = AudioItem.LoopMode.DoNotLoop;
                        if (musicTrigger.playList[i].loop)
                        {
                            item.Loop = AudioItem.LoopMode.LoopSubitem;
                        }
                    }
                }
            }

            SingletonMonoBehaviour<AudioController>.Instance.InitializeAudioItems();

            // With no current music or an empty stack, the trigger always counts as new. Otherwise
            // it is compared with the stack top, first by length and then file by file in order.
            // [A, B] against [A, C] is different; [A, B] against [A, B] is not, and then nothing
            // is pushed or played.
            bool isDifferent = true;
            if (AudioController.GetCurrentMusic() != null && m_musicTriggerStack.Count > 0)
            {
                //determine if the new music trigger is different from the current one
                isDifferent = false;
                if (m_musicTriggerStack[0].playList.Count != musicTrigger.playList.Count)
                {
                    isDifferent = true;
                }
                else
                {
                    for (int i = 0; i < m_musicTriggerStack[0].playList.Count; i++)
                    {
                        if (!m_musicTriggerStack[0].playList[i].audioFile.Equals(musicTrigger.playList[i].audioFile))
                        {
                            isDifferent = true;
                        }
                    }
                }

                // A trigger already lower in the stack moves to the top rather than being held twice.
                if (isDifferent)
                    m_musicTriggerStack.Remove(musicTrigger);
            }

            if (isDifferent)
            {
                m_musicTriggerStack.Insert(0, musicTrigger);

                SetMusicPlaylist(musicTrigger.playList);
                m_currentMusicTrigger = musicTrigger;

                // A trigger that does not play at once is marked pending, and
                // MusicCompletelyPlayed starts it when the current iteration finishes.
                if (musicTrigger.shouldPlayAutomatically)
                {
                    PlayMusicPlaylist();
                }
                else
                {
                    m_IsNewMusicPlayListPending = true;
                }
            }
        }

        public void SetMusicPlaylist(List<Rules.MusicItem> playList)
        {
            if (playList == null)
            {
                GARLETORDebug.LogError("SetMusicPlaylist called with a null playList parameter");
                return;
            }

            // Example: [A, X, B], where X is not a valid id, becomes ["A", "B"]; invalid entries
            // are logged and dropped, so the resulting playlist may be empty.
            List<string> playlistStr = new List<string>();

            foreach (var song in playList)
            {
                if (!AudioController.IsValidAudioID(song.audioFile))
                {
                    GARLETORDebug.LogError("AudioID " + song.audioFile + " is not valid.");
                    continue;
                }

                playlistStr.Add(song.audioFile);
            }

            AudioController.SetMusicPlaylist(playlistStr.ToArray());
        }

        public void RemoveMusicTrigger(Rules.MusicTrigger musicTrigger)
        {
            if (m_musicTriggerStack == null)
            {
                GARLETORDebug.LogError("Trying to remove a music trigger before the m_musicTriggerStack has been created.");
                return;
            }

            if (musicTrigger == null)
            {
                GARLETORDebug.LogError("RemoveMusicTrigger called with a null musicTrigger parameter");
                return;
            }

            if (m_musicTriggerStack.Contains(musicTrigger))
            {
                // Removing the top trigger resumes the next one's playlist at once, whatever its
                // shouldPlayAutomatically flag says; removing a lower entry leaves playback alone.
                if (m_musicTriggerStack[0] == musicTrigger)
                {
                    m_musicTriggerStack.RemoveAt(0);
                    if (m_musicTriggerStack.Count > 0)
                    {
                        SetMusicPlaylist(m_musicTriggerStack[0].playList);
                        m_currentMusicTrigger = m_musicTriggerStack[0];
                        PlayMusicPlaylist();
                    }
                    else
                    {
                        AudioController.StopMusic();
                    }
                }
                else
                {
                    m_musicTriggerStack.Remove(musicTrigger);
                }
            }
        }

        private bool m_IsNewMusicPlayListPending;

        public bool IsMusicPending()
        {
            return m_IsNewMusicPlayListPending;
        }

        /// <summary>
        /// Occurs when the current iteration of the playlist finishes playing
        /// </summary>
        /// <param name="audioObject"></param>
        public void MusicCompletelyPlayed(AudioObject audioObject)
        {
            if (audioObject == null)
            {
                return;
            }

            if (IsMusicPending())
            {
                PlayMusicPlaylist();
                return;
            }

            // With stopLoopingMusic set, finishing the last file of currentMusic's playlist pauses
            // the music: for [A, B], completing B pauses and completing A does not.
            if (stopLoopingMusic && currentMusic.playList[currentMusic.playList.Count - 1].audioFile == audioObject.audioID)
            {
                PauseMusic();
            }
        }

        public void PauseMusic()
        {
            AudioController.PauseMusic();
        }

        public void UnPauseMusic()
        {
            AudioController.UnpauseMusic();
        }

        /// <summary>
        /// Only objects that are still playing are stopped; the target's entry is removed either
        /// way.
        /// </summary>
        public void KillOnDeath(GameObject target)
        {
            if (killOnDeathLookup.ContainsKey(target))
            {
                var list = killOnDeathLookup[target];
                for (int i = 0, limit=list.Count; i < limit; ++i)
                {
                    var aud = list[i];
                    if (aud != null)
                        if (aud.IsPlaying())
                            StopSoundEffect(list[i]);
                }
                killOnDeathLookup.Remove(target);
            }
        }

        /// <summary>
        /// The alter loop runs before the queue is drained, so alters started by queued effects are
        /// first ticked on the next frame.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < m_activeSoundAltersCount; i++)
            {
                m_activeSoundAlters[i].Update();
            }

            if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist() && m_sfxQueue.Count > 0)
            {
                int entriesToProcess = m_sfxQueue.Count < m_numNewSFXPerFrame ? m_sfxQueue.Count : m_numNewSFXPerFrame;

                for (int i = 0; i < entriesToProcess; i++)
                {
                    var entry = m_sfxQueue[i];
                    PlaySFX(entry._sfxTrigger, entry._target, entry._si, entry._localAlters);
                }

                // PlaySFX does not change the queue, so the processed entries are still at the
                // front and can be removed in one range.
                m_sfxQueue.RemoveRange(0, entriesToProcess);
            }
        }
    }
}
