// Stand-in for the Unity engine's Object: base of every engine object; compares equal to null once destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050 // TypeAttributes.Serializable: the [Serializable] mark decides what a copy shares

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;

        internal bool destroyed;
        int instanceId = Interlocked.Increment(ref lastInstanceId);
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object at the end of the frame, or t game seconds later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
                EngineHost.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, (Vector3?)position, rotation);
        }

        static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return Clone(go, null, position, rotation);
            if (original is Component c)
                return Clone(c.gameObject, c, position, rotation);
            Object copy = (Object)original.MemberwiseClone();
            copy.instanceId = Interlocked.Increment(ref lastInstanceId);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        /// <summary>Live objects of the type on active GameObjects of the scene (assets are not searched).</summary>
        internal static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || go.IsAsset || !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c))
                        found.Add(c);
            }
            return found.ToArray();
        }

        /// <summary>Copies the hierarchy with its components, then wakes the copy if it is active.</summary>
        static Object Clone(GameObject source, Component wanted, Vector3? position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject copy = CloneTree(source, null, map, sources);
            copy.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            foreach (Component c in sources)
                CopyFields(c, (Component)map[c], map);
            if (copy.activeSelf)
                EngineHost.ActivationChanged(copy, true);
            return wanted == null ? copy : map[wanted];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.activeSelfFlag = source.activeSelf;
            if (source.transform is RectTransform)
                copy.ReplaceTransform(new RectTransform());
            copy.transform.CopyFrom(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
            {
                copy.tr.parentTr = parent;
                parent.children.Add(copy.tr);
            }
            foreach (Component c in source.components)
            {
                if (c.destroyed || c is Transform)
                    continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.go = copy;
                copy.components.Add(clone);
                if (clone is Behaviour b)
                {
                    b.enabled = ((Behaviour)c).enabled;
                    EngineHost.behaviours.Add(b);
                }
                map[c] = clone;
                sources.Add(c);
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, copy.tr, map, sources);
            return copy;
        }

        /// <summary>Copies the component's fields as Unity serializes them: the engine's own components whole, a script's
        /// public fields (its private ones keep the new component's initial values); engine objects of the copied
        /// hierarchy point to their copies, arrays and lists are new, [Serializable] data is shared, a UnityEvent keeps its
        /// persistent calls (not its run-time listeners); delegates, C# events and other objects keep the new component's own.</summary>
        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly
                    | (t.Assembly == typeof(Object).Assembly ? BindingFlags.NonPublic : 0)))
                {
                    object value = field.GetValue(source);
                    if (value == null || value is Object || value is string || value is Array || value is IList
                        || field.FieldType.IsValueType || ((value.GetType().Attributes & TypeAttributes.Serializable) != 0 && !(value is IEnumerable) && !(value is Delegate)))
                        field.SetValue(target, CopyValue(value, map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is UnityEvent unityEvent)
                return unityEvent.CopyPersistentCalls(target => (Object)CopyValue(target, map));
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    if (!(item is Delegate))
                        copy.Add(CopyValue(item, map));
                return copy;
            }
            return value;
        }
    }
}
