using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// Marks a class as a SoundAlter. These are used to alter SoundEffect over time or trigger other events
    /// based on the usage of a SoundEffect.
    /// </summary>
    public class SoundAlterAttribute : Attribute
    {

    }

    /// <summary>
    /// Stores the types of SoundAlter definitions that classes defined in this project are
    /// correlated too
    /// </summary>
    public class SoundAlterTypes
    {
        private bool m_initialized = false;
        private Dictionary<string, ConstructorInfo> m_constructorByName = new Dictionary<string, ConstructorInfo>();
        private List<string> m_typeNameList = new List<string>();

        /// <summary>
        /// Returns the list of type names. Each type name corresponds to a class in this project that
        /// has been flagged by a SounAlterAttribute.  The name does not contain the namespace.
        /// </summary>
        public List<string> GetTypeNameList()
        {
            SetupIfNeeded();
            return m_typeNameList;
        }

        /// <summary>
        /// Returns the ConstructorInfo for a SoundAlter instance based on the name of the type not including the namespace
        /// </summary>
        public ConstructorInfo GetConstructor(string name)
        {
            SetupIfNeeded();
            // The indexer throws KeyNotFoundException for a name that no attributed class
            // produced, for example a name that still includes its namespace.
            return m_constructorByName[name];
        }

        // Sets up the m_constructorByName and m_typeNameList is they weren't set already
        private void SetupIfNeeded()
        {
            if(!m_initialized)
            {
                // The flag is set before the scan, so later calls never rescan, even if this first
                // scan throws partway.
                m_initialized = true;

                // Only the executing assembly is searched, so attributed classes in other
                // assemblies are never listed.
                var types = GetClassTypesWithAttribute();
                foreach(var type in types)
                {
                    // Find the name of this class
                    var name = type.ToString();
                    var splitName = name.Split('.');
                    // Keeps the text after the last '.', so "Audio.LowPassFilter" becomes
                    // "LowPassFilter".
                    name = splitName[splitName.Length - 1];

                    // Store class and constructor
                    var constructor = type.GetConstructor(Type.EmptyTypes);
                    m_typeNameList.Add(name);
                    // Dictionary.Add throws if two attributed classes share a simple name in
                    // different namespaces.
                    m_constructorByName.Add(name, constructor);
                }
            }
        }

        // Gets all the classes tagged by the SoundAlterAttribute
        private IEnumerable<Type> GetClassTypesWithAttribute()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            foreach(Type type in assembly.GetTypes())
            {
                // With inherit set to true, subclasses of an attributed class can match too.
                if(type.GetCustomAttributes(typeof(SoundAlterAttribute), true).Length > 0)
                {
                    yield return type;
                }
            }
        }
    }

    /// <summary>
    /// Defines an instance of the behavior associated with a SoundAlter definition. This will interact with
    /// instances of SoundEffects to alter the sound over time. 
    /// </summary>
    public abstract class SoundAlterInstance
    {
        protected Rules.SoundAlter m_definition;
        protected float m_activeTimer = 0;
        private float m_delayTimer = 0;
        private bool m_update = false;

        protected int m_targetCount = 0;
        protected List<AudioObject> m_targets = new List<AudioObject>();
        protected Dictionary<int, AudioObject> m_targetsByID = new Dictionary<int, AudioObject>();

        /// <summary>
        /// This is static, so all instances share one type table and the assembly is scanned at
        /// most once per process.
        /// </summary>
        private static SoundAlterTypes m_soundAlterTypes = new SoundAlterTypes();

        /// <summary>
        /// Returns the workspace that contains type information for SoundAlterInstances
        /// </summary>
        public static SoundAlterTypes SoundAlterTypes
        {
            get { return SoundAlterInstance.m_soundAlterTypes; }
        }

        /// <summary>
        /// Returns the defenition that defines this instance
        /// </summary>
        public Rules.SoundAlter Definition
        {
            get { return m_definition; }
        }

        /// <summary>
        /// Starts the sound alter instance. Called when a SoundEffectInstance is executing code associated with
        /// SoundAlter definitions.
        /// </summary>
        public virtual void Start()
        {
            if(m_definition == null)
            {
                GARLETORDebug.LogError("Starting a alter instance without a definition!");
            }
        }

        /// <summary>
        /// Stops the sound alter instance. Typically this happens when the SoundEffectInstance is being stopped.
        /// </summary>
        public virtual void Stop()
        {
            m_update = false;
        }

        /// <summary>
        /// Returns an instance of a sound alter back to when it was created. Usually this happens when a
        /// SoundEffect instance has been played, but then is rerequested.
        /// </summary>
        /// <param name="definition">Defenition for that is requesting the reuse</param>
        public virtual void ReuseInstance(Rules.SoundAlter definition)
        {
            if (definition == null)
            {
                GARLETORDebug.LogError("Definition was not provided for alter");
            }
            m_definition = definition;

            m_activeTimer = 0;
            // The delay counts down fully before m_activeTimer starts advancing.
            m_delayTimer = m_definition.delay;
            m_targets.Clear();
            m_targetsByID.Clear();
            m_targetCount = 0;
            // Instances start with m_update false, so Update does nothing until ReuseInstance has
            // run.
            m_update = true;
        }

        /// <summary>
        /// Resets an instance back to it original values. However this time the instance kept around
        /// and will not be reused (disposed).
        /// </summary>
        public virtual void ResetInstance()
        {
            m_activeTimer = 0;
            m_delayTimer = 0;
            m_targets.Clear();
            m_targetsByID.Clear();
            m_targetCount = 0;
        }

        /// <summary>
        /// Adds a target to this alter. 
        /// </summary>
        /// <param name="instance">AudioObject to add</param>
        /// <returns>True if the object was added, false if the object was already in the list</returns>
        public virtual bool AddTarget(AudioObject instance)
        {
            if(instance != null && m_targets.Contains(instance) == false)
            {
                m_targets.Add(instance);
                // m_targetCount must stay equal to m_targets.Count, because Update loops up to it.
                ++m_targetCount;

                if(m_targetsByID.ContainsKey(instance.GetInstanceID()) == false)
                {
                    m_targetsByID.Add(instance.GetInstanceID(), instance);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the AudioObject from the list of audio objects affected by this alter instance
        /// </summary>
        /// <param name="instance">AudioObject to remove</param>
        public virtual void RemoveTarget(AudioObject instance)
        {
            if(m_targets.Remove(instance))
            {
                --m_targetCount;
                m_targetsByID.Remove(instance.GetInstanceID());
            }
        }

        /// <summary>
        /// Called every frame to update the instance if it's running. This function will handle delaying
        /// at the start of the execution and stopping at the end of the alter execution.
        /// </summary>
        public virtual void Update()
        {
            if(m_update && m_definition != null)
            {
                // Check if we're waiting to start
                if (m_delayTimer > 0)
                {
                    // The frame on which the delay crosses zero does not advance m_activeTimer,
                    // and the overshoot is dropped. With a delay of 0.1 and frames of 0.06,
                    // activity starts on the third frame.
                    m_delayTimer -= Time.deltaTime;
                }
                else
                {
                    m_activeTimer += Time.deltaTime;

                    // Check if we're supposed to be stopping
                    if (m_definition.duration != -1 && m_activeTimer > m_definition.duration)
                    {
                        m_update = false;
                        // ResetInstance drops every target, and m_update stays false until the
                        // next ReuseInstance.
                        ResetInstance();
                    }

                    // Otherwise do the alter the target
                    else
                    {
                        for (int i = 0; i < m_targetCount; ++i)
                        {
                            // Destroyed Unity objects compare equal to null, so they are skipped
                            // here rather than altered.
                            if (m_targets[i] != null)
                            {
                                Alter(m_targets[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called every frame to start altering the audio.  This is called only if all delayed executions have completed.
        /// </summary>
        protected virtual bool Alter(AudioObject soundEffectInstance)
        {
            // Derived classes apply their change only when this returns true.
            return true;
        }       
    }

    /// <summary>
    /// Defines a sound effect that lower the frequencies in an AudioObject
    /// </summary>
    [SoundAlter]
    public class LowPassFilter : SoundAlterInstance
    {
        private Dictionary<int, AudioLowPassFilter> m_filtersByAudioObjectID = new Dictionary<int, AudioLowPassFilter>();
        private List<AudioLowPassFilter> m_lowPassFilters = new List<AudioLowPassFilter>();

        public LowPassFilter()
            : base()
        {
        }

        /// <summary>
        /// Reuses an instance that has already been created. This is more efficient that
        /// creating a brand new instance.
        /// </summary>
        public override void ReuseInstance(Rules.SoundAlter definition)
        {
            base.ReuseInstance(definition);

            // Alter uses from and to directly as cutoff values in Hz.
            if(m_definition.cutoffFrequencyControl.percentageBased)
            {
                GARLETORDebug.LogError("Cutoff frequency control cannot be percentaged base");
            }
        }

        /// <summary>
        /// Adds a target to the targets to alter. This version of AddTarget will also
        /// deal with adding low pass filters to the AudioObjects we're affecting.
        /// </summary>
        public override bool AddTarget(AudioObject instance)
        {
            if (base.AddTarget(instance))
            {
                var id = instance.GetInstanceID();
                if (m_filtersByAudioObjectID.ContainsKey(id) == false)
                {
                    // The target's GameObject is expected to already carry an AudioLowPassFilter;
                    // this code never adds one.
                    AudioLowPassFilter lowPassFilter = instance.gameObject.GetComponent<AudioLowPassFilter>();
                    lowPassFilter.enabled = true;
                    m_filtersByAudioObjectID.Add(id, lowPassFilter);
                    m_lowPassFilters.Add(lowPassFilter);
                }
                return true;
            }
            return false;
        }

        public override void RemoveTarget(AudioObject instance)
        {
            var id = instance.GetInstanceID();
            if (m_filtersByAudioObjectID.ContainsKey(id))
            {
                // When restoreAudio is false, the filter stays enabled at its last cutoff after
                // the target is removed.
                if(m_definition.restoreAudio)
                {
                    m_filtersByAudioObjectID[id].enabled = false;
                }
                // The filter bookkeeping is removed before base.RemoveTarget drops the target
                // itself.
                m_lowPassFilters.Remove(m_filtersByAudioObjectID[id]);
                m_filtersByAudioObjectID.Remove(id);
            }
            base.RemoveTarget(instance);
        }

        /// <summary>
        /// Updates the lowpass filter of the target if a filter has been registered for the AudioObject.
        /// </summary>
        protected override bool Alter(AudioObject soundEffectInstance)
        {
            if (base.Alter(soundEffectInstance))
            {
                var from = m_definition.cutoffFrequencyControl.from;
                var to = m_definition.cutoffFrequencyControl.to;
                // The blend is clamped at 1, so the cutoff holds at 'to' once lerpTime has
                // elapsed. For example, with from 22000, to 1000 and lerpTime 2, an active time of
                // 0.5 gives 0.25 and a cutoff of 16750.
                var lerpTime = Mathf.Clamp01(m_activeTimer / (m_definition.cutoffFrequencyControl.lerpTime));

                if (m_filtersByAudioObjectID.ContainsKey(soundEffectInstance.GetInstanceID()))
                {                    
                    m_filtersByAudioObjectID[soundEffectInstance.GetInstanceID()].cutoffFrequency = Mathf.Lerp(from, to, lerpTime);
                }
                return true;
            }
            return false;
        }

        public override void ResetInstance()
        {
            // Filters are disabled before the lists are cleared; once the lists are cleared, these
            // filters can no longer be reached.
            if(m_definition.restoreAudio)
            {
                foreach (var filter in m_lowPassFilters)
                {
                    if (filter != null)
                    {
                        filter.enabled = false;
                    }
                }
            }
            m_lowPassFilters.Clear();
            m_filtersByAudioObjectID.Clear();
            base.ResetInstance();
        }
    }
}
