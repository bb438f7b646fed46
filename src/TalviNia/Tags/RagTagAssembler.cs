using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TalviNia.Tags
{
    /// <summary>
    /// Binds the components on its object to the tagged parts below it: each [RagTag] field gets
    /// the part whose RagTag has that id (the GameObject, its Transform or its component of the
    /// field's type), and each [RagTagButton] method runs when its part is clicked. It binds when
    /// it wakes and starts, and again when asked (RagTagScreen before a push, RagTag.RefreshTag).
    /// A part missing from the object (no prefab holds it here) is a blank placeholder child tagged
    /// with that id and carrying the component the field asks for.
    /// </summary>
    public class RagTagAssembler : MonoBehaviour
    {
        private const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private HashSet<MonoBehaviour> m_wiredComponents = new HashSet<MonoBehaviour>();
        private HashSet<GameObject> m_placeholders = new HashSet<GameObject>();

        void Awake()
        {
            Assemble();
        }

        void Start()
        {
            Assemble();
        }

        public void Assemble()
        {
            foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
            {
                if (component == this)
                {
                    continue;
                }
                bool wire = m_wiredComponents.Add(component);
                for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(MEMBERS))
                    {
                        foreach (RagTagAttribute tag in field.GetCustomAttributes(typeof(RagTagAttribute), false))
                        {
                            field.SetValue(component, GetPart(tag.tagID, field.FieldType));
                        }
                    }
                    if (wire)
                    {
                        foreach (MethodInfo method in type.GetMethods(MEMBERS))
                        {
                            foreach (RagTagButtonAttribute button in method.GetCustomAttributes(typeof(RagTagButtonAttribute), false))
                            {
                                UIEventListener.Get((GameObject)GetPart(button.tagID, typeof(GameObject))).onClick += delegate(GameObject clicked) { method.Invoke(component, null); };
                            }
                        }
                    }
                }
            }
        }

        private object GetPart(string tagID, Type partType)
        {
            GameObject part = null;
            foreach (RagTag tag in GetComponentsInChildren<RagTag>(true))
            {
                if (tag.tagID == tagID)
                {
                    part = tag.gameObject;
                    break;
                }
            }
            if (part == null)
            {
                part = new GameObject(tagID);
                part.transform.parent = transform;
                part.AddComponent<RagTag>().tagID = tagID;
                m_placeholders.Add(part);
            }
            if (partType == typeof(GameObject))
            {
                return part;
            }
            Component partComponent = part.GetComponent(partType);
            if (partComponent == null && m_placeholders.Contains(part) && !partType.IsAbstract)
            {
                partComponent = part.AddComponent(partType);
                RagTagAssembler partAssembler = part.GetComponent<RagTagAssembler>();
                if (partAssembler != null)
                {
                    partAssembler.Assemble();
                }
            }
            return partComponent;
        }
    }
}
