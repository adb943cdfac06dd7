// Stand-in for the Unity engine's GameObject: a named, taggable holder of components with a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its components in a list whose first entry is its Transform, and adds itself to
    /// EngineHost's object list when built. It hands new behaviours and activation changes to
    /// EngineHost, which sends their messages. A component marked destroyed is skipped by every
    /// lookup.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool keepOnLoad;
        internal bool assetFlag;
        internal bool activeSelfFlag = true;

        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag is set that the project does
        /// not define.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return activeSelfFlag && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
        internal bool IsAsset { get { return tr.root.gameObject.assetFlag; } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
                return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            if (wasActive != activeInHierarchy && !IsAsset)
                EngineHost.ActivationChanged(this, !wasActive);
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);

            if (typeof(Transform).IsAssignableFrom(componentType))
                return componentType.IsInstanceOfType(tr) ? tr : ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));

            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b)
            {
                EngineHost.behaviours.Add(b);
                if (activeInHierarchy && !IsAsset)
                    EngineHost.Awaken(b);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Puts a RectTransform in place of the plain Transform, keeping parent, children and position.</summary>
        internal Transform ReplaceTransform(Transform next)
        {
            Transform old = tr;
            next.go = this;
            next.CopyFrom(old);
            next.parentTr = old.parentTr;
            if (old.parentTr != null)
                old.parentTr.children[old.parentTr.children.IndexOf(old)] = next;
            next.children.AddRange(old.children);
            foreach (Transform child in next.children)
                child.parentTr = next;
            components[components.IndexOf(old)] = next;
            old.destroyed = true;
            tr = next;
            return next;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Array.FindAll(GetComponentsInChildren<Component>(includeInactive), type.IsInstanceOfType);
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in tr.children.ToArray())
                child.gameObject.CollectInChildren(found, includeInactive);
        }

        /// <summary>The first T on this object or its parents, only among active objects as the engine does.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>An active object by name, or by path ("Parent/Child", "/Root/Child").</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineHost.objects)
            {
                if (go.destroyed || go.IsAsset || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
                    continue;
                Transform t = go.tr;
                int i = parts.Length - 2;
                while (i >= 0 && t.parent != null && t.parent.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || t.parent == null))
                    return go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag simply gives null here, where Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineHost.objects.Find(go => !go.destroyed && !go.IsAsset && go.activeInHierarchy && go.tag == tag);
        }
    }
}
