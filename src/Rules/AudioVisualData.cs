using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Rules
{
    /// <summary>
    /// A sound to play (sfx, an audio id) when its conditions pass, with the triggers nested in it
    /// and the sound alters to put on it.
    /// </summary>
    public class SFXTrigger : NamedResource
    {
        public string sfx = string.Empty;
        public bool parent;
        public float spatialBlend = 1.0f;
        public bool killOnDeath;
        public Tags tags = new Tags();

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();

        [XmlElement("sfxtrigger")]
        public List<SFXTrigger> sfxTriggerList = new List<SFXTrigger>();

        [XmlElement("sfxAlter")]
        public List<SoundAlter> sfxAlterList = new List<SoundAlter>();
    }

    /// <summary>
    /// An effect prefab to play (vfx) when its conditions pass, on a bone of the target or not,
    /// with the triggers nested in it.
    /// </summary>
    public class VFXTrigger : NamedResource
    {
        public string vfx = string.Empty;
        public BoneReference bone;
        public VFXPlayType playType;
        public int maxInstanceCount;
        public float delay;
        public bool parent;
        public bool ignoreRotation;
        public bool overridePitch;
        public bool overrideYaw;
        public bool parentOverrideRotation;
        public bool useLastCollisionOrientation;
        public bool forceStop;
        public bool resetOnStart;

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();

        [XmlElement("vfxtrigger")]
        public List<VFXTrigger> vfxTriggerList = new List<VFXTrigger>();
    }

    /// <summary>
    /// A child of an object found by name, such as a bone.
    /// </summary>
    public class BoneReference
    {
        public string name = string.Empty;

        public GameObject Execute(GameObject root)
        {
            return RulesManager.instance.callbacks.FindChildWithName(root, name) as GameObject;
        }
    }

    /// <summary>
    /// Music a status or a stretch of level plays: a playlist, played at once or when asked, and
    /// kept after the status ends or not.
    /// </summary>
    public class MusicTrigger : NamedResource
    {
        public Tags tags = new Tags();
        public bool shouldPlayAutomatically = true;
        public bool persistWithoutStatus;

        [XmlElement("musicItem")]
        public List<MusicItem> playList = new List<MusicItem>();
    }

    public class MusicItem
    {
        public string audioFile = string.Empty;
        public bool loop;
    }

    /// <summary>
    /// A change made to sounds with some tags for a while (duration -1: until stopped), done by
    /// the sound alter class named by type.
    /// </summary>
    public class SoundAlter : NamedResource
    {
        public string type = string.Empty;
        public float delay;
        public float duration = -1.0f;
        public bool restoreAudio = true;

        [XmlElement("affectedTag")]
        public List<string> affectedTags = new List<string>();

        public CutoffFrequencyControl cutoffFrequencyControl = new CutoffFrequencyControl();
    }

    /// <summary>
    /// A low-pass cutoff that moves from one frequency to another over lerpTime seconds; as
    /// fractions of the current cutoff when percentageBased.
    /// </summary>
    public class CutoffFrequencyControl
    {
        public bool percentageBased;
        public float from;
        public float to;
        public float lerpTime = 1.0f;
    }

    /// <summary>
    /// An animator parameter a rule or a status sets, when it sets it, and rules of its own.
    /// </summary>
    public class AnimationVar
    {
        public string name = string.Empty;
        public string value = string.Empty;
        public AnimvarTiming timing;
        public EventRules ruleList = new EventRules();
    }
}
