// Stand-in for the Unity engine's Transform: place in the hierarchy (parent, ordered children) and position.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// Stored as given and not combined with the parent's, unlike Unity, where rotation is the
        /// world rotation built from the parent's.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        /// <summary>World position: the parent's position plus the local one (no rotation or scale).</summary>
        public Vector3 position
        {
            get { return parentTr == null ? localPosition : parentTr.position + localPosition; }
            set { localPosition = parentTr == null ? value : value - parentTr.position; }
        }

        public Transform parent { get { return parentTr; } }
        public Transform root { get { return parentTr == null ? this : parentTr.root; } }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr)
                return;
            for (Transform t = p; t != null; t = t.parentTr)
                if (t == this)
                    return;
            bool wasActive = go.activeInHierarchy;
            Vector3 world = position;
            if (parentTr != null)
                parentTr.children.Remove(this);
            parentTr = p;
            if (p != null)
                p.children.Add(this);
            if (worldPositionStays)
                position = world;
            if (wasActive != go.activeInHierarchy && !go.IsAsset)
                EngineHost.ActivationChanged(go, !wasActive);
        }

        /// <summary>A descendant by name or by path "Child/GrandChild", inactive ones included.</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public void SetAsLastSibling()
        {
            // A root object keeps its place here, while in Unity root objects are moved among the
            // scene's roots.
            if (parentTr == null)
                return;
            parentTr.children.Remove(this);
            parentTr.children.Add(this);
        }

        public void SetAsFirstSibling()
        {
            if (parentTr == null)
                return;
            parentTr.children.Remove(this);
            parentTr.children.Insert(0, this);
        }

        public void Translate(Vector3 translation) { position = position + translation; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            rotation = other.rotation;
        }
    }
}
