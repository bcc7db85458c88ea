// Stand-in for the engine's object model: Object, GameObject, components, cloning, attributes (not the engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Object
    {
        private static int s_NextId;
        private readonly int m_InstanceId = ++s_NextId;
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => m_InstanceId;

        internal static bool IsAlive(Object o) => o is not null && !o.m_Destroyed;
        public static implicit operator bool(Object o) => IsAlive(o);
        public static bool operator ==(Object a, Object b) => IsAlive(a) && IsAlive(b) ? ReferenceEquals(a, b) : !IsAlive(a) && !IsAlive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// Only a GameObject or a component can be cloned here. Any other object, such as a
        /// ScriptableObject, makes Cloner throw ArgumentException, whereas Unity's Instantiate
        /// copies those too.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        // At once: the object (with its children) leaves the scene and compares equal to null.
        public static void Destroy(Object obj)
        {
            switch (obj)
            {
                case GameObject go when IsAlive(go):
                    EngineHost.DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying a Transform is not allowed; destroy its GameObject.");
                    break;
                case Component c when IsAlive(c):
                    EngineHost.DestroyComponent(c);
                    break;
                case not null:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// The search covers only the components of each object in EngineHost.AllObjects that is
        /// active in the hierarchy. Asking for GameObject, or for any type that no component has,
        /// therefore returns an empty array here, while Unity returns the matching active
        /// GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>()
        {
            var result = new List<T>();
            foreach (GameObject go in EngineHost.AllObjects)
            {
                if (go.activeInHierarchy)
                {
                    GameObject.Collect(go, result);
                }
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            EngineHost.s_Roots.Add(m_Transform);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_Destroyed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy)
            {
                EngineHost.ActivationChanged(this, !was);
            }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineHost.s_Behaviours.Add(mb);
            }
        }

        internal static void Collect<T>(GameObject go, List<T> result) => result.AddRange(go.m_Components.OfType<T>());

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => m_Components.Find(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => m_Transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_Transform.GetComponentsInChildren<T>(includeInactive);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent needs a concrete component type: " + type);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return m_Transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in req.m_Types)
                {
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) is null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            // This method never checks DisallowMultipleComponent, so a second component of such a
            // type gets added, where Unity refuses it.
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            return component;
        }

        // Adding a RectTransform replaces the Transform in place, keeping position, parent and children.
        private void ReplaceTransform(Transform rt)
        {
            Transform old = m_Transform;
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Euler = old.m_Euler;
            rt.m_Parent = old.m_Parent;
            List<Transform> siblings = old.Siblings;
            siblings[siblings.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            rt.m_Children.ForEach(child => child.m_Parent = rt);
            m_Components[0] = m_Transform = rt;
            old.m_Destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        public override string name
        {
            get => m_GameObject is null ? base.name : m_GameObject.name;
            set => m_GameObject.name = value;
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectTree(transform, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectTree<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (includeInactive || t.m_GameObject.activeInHierarchy)
            {
                GameObject.Collect(t.m_GameObject, result);
                t.m_Children.ForEach(child => CollectTree(child, includeInactive, result));
            }
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    EngineHost.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject is not null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Seen;
        internal bool m_Awoken;
        internal bool m_EnableSent;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => StopWhere(co => co == routine);
        public void StopCoroutine(IEnumerator routine) => StopWhere(co => co.m_Root == routine);
        public void StopAllCoroutines() => StopWhere(co => true);

        private void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in EngineHost.s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, this) && match(co))
                {
                    co.m_Done = true;
                }
            }
        }

        public void Invoke(string methodName, float time) =>
            EngineHost.s_Invokes.Add(new EngineHost.InvokeTimer(this, methodName, EngineHost.s_Time + time));

        public void CancelInvoke() => EngineHost.s_Invokes.RemoveAll(t => ReferenceEquals(t.Owner, this));
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            EngineHost.Send(so, "Awake");
            EngineHost.Send(so, "OnEnable");
            return so;
        }
    }

    // Which fields the engine serializes: public or [SerializeField] instance fields of serializable types.
    internal static class SerializedFields
    {
        private static readonly Dictionary<(Type, Type), FieldInfo[]> s_Cache = new Dictionary<(Type, Type), FieldInfo[]>();

        public static FieldInfo[] Of(Type type, Type stopAt)
        {
            if (s_Cache.TryGetValue((type, stopAt), out FieldInfo[] cached))
            {
                return cached;
            }
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
                        && !f.IsDefined(typeof(NonSerializedAttribute), false) && CanSerialize(f.FieldType)));
            }
            return s_Cache[(type, stopAt)] = fields.ToArray();
        }

        public static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsGenericType)
            {
                return t.IsArray ? t.GetArrayRank() == 1 && CanSerialize(t.GetElementType())
                    : t.GetGenericTypeDefinition() == typeof(List<>) && CanSerialize(t.GetGenericArguments()[0]);
            }
            bool serializable = t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsValueType ? serializable || (t.Namespace ?? string.Empty).StartsWith("UnityEngine", StringComparison.Ordinal)
                : serializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
        }

        public static Type ElementType(Type listType) => listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];

        public static IList NewList(Type listType, List<object> items)
        {
            Array array = Array.CreateInstance(ElementType(listType), items.Count);
            Array.Copy(items.ToArray(), array, items.Count);
            return listType.IsArray ? array : (IList)Activator.CreateInstance(listType, array);
        }

        public static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }

    // Instantiate: clones a GameObject tree, copying serialized fields and pointing references inside the tree at the clones.
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (!Object.IsAlive(source))
            {
                throw new ArgumentException("Instantiate needs a live GameObject or component.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map, 0);
            }
            if (parent is not null)
            {
                clone.m_Transform.SetParent(parent, false);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name) { m_ActiveSelf = source.m_ActiveSelf };
            Transform st = source.m_Transform;
            if (st is RectTransform srt)
            {
                var rt = (RectTransform)go.AddComponent(typeof(RectTransform));
                rt.m_SizeDelta = srt.m_SizeDelta;
                rt.m_Pivot = srt.m_Pivot;
            }
            Transform dt = go.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalScale = st.m_LocalScale;
            dt.m_Euler = st.m_Euler;
            map[source] = go;
            map[st] = dt;
            for (int i = 1; i < source.m_Components.Count; i++)
            {
                Component from = source.m_Components[i];
                var to = (Component)Activator.CreateInstance(from.GetType(), true);
                go.Attach(to);
                map[from] = to;
                pairs.Add((from, to));
            }
            foreach (Transform child in st.m_Children)
            {
                Transform ct = CloneTree(child.m_GameObject, map, pairs).m_Transform;
                EngineHost.s_Roots.Remove(ct);
                ct.m_Parent = dt;
                dt.m_Children.Add(ct);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(from.GetType(), typeof(Object)))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is IList list)
            {
                var items = new List<object>();
                foreach (object item in list)
                {
                    items.Add(CopyValue(item, map, depth));
                }
                return SerializedFields.NewList(value.GetType(), items);
            }
            if (depth >= 10)
            {
                return null;
            }
            object nested = SerializedFields.NewInstance(value.GetType());
            CopyFields(value, nested, map, depth + 1);
            return nested;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped in this stub; Unity keeps it in the attribute's header field
        /// for the Inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] m_Types;

        /// <summary>
        /// This stub has only the one-type constructor, unlike Unity, which also takes two or three
        /// types.
        /// </summary>
        public RequireComponent(Type requiredComponent) => m_Types = new[] { requiredComponent };
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// oldName is not stored in this stub; Unity keeps it to load values saved under the old
        /// field name.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
