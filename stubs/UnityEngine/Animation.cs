// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
// Animation and audio: they hold the state the code sets and play nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An animator: keeps the parameters set on it.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public float speed = 1f;

        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }

        public bool GetBool(string name)
        {
            object value;
            return m_parameters.TryGetValue(name, out value) && value is bool && (bool)value;
        }
    }

    /// <summary>
    /// Legacy animation: clips by name; nothing is ever playing.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_states.TryGetValue(name, out state))
                {
                    state = new AnimationState { name = name };
                    m_states[name] = state;
                }
                return state;
            }
        }

        public bool isPlaying
        {
            get { return false; }
        }

        public bool Play()
        {
            return false;
        }

        public bool Play(string animation)
        {
            return false;
        }

        public bool IsPlaying(string name)
        {
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(m_states.Values).GetEnumerator();
        }
    }

    public class AnimationState : Object
    {
        public float speed = 1f;
        public float time;

        public float length
        {
            get { return 0f; }
        }
    }

    /// <summary>
    /// A sound. The stand-in's clips are blank placeholders with no samples.
    /// </summary>
    public class AudioClip : Object
    {
        public float length
        {
            get { return 0f; }
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public class AudioSource : AudioBehaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; }
        public float spatialBlend { get; set; }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}
