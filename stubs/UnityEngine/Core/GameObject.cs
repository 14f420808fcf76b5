// Stand-in for Unity's GameObject (own code, written from the game's callers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool _activeSelf = true;
        internal bool isTemplate;      // prefab template (not part of the scene)
        internal bool dontDestroy;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            isTemplate = template;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (!template) Engine.Register(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        /// <summary>
        /// This stub keeps any layer number, while Unity logs an error for a value outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity reports an error for a tag not
        /// defined in its tag manager; CompareTag here is a plain string comparison without that
        /// check.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
        public bool CompareTag(string t) { return _tag == t; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = tr; t != null; t = t.parentT)
                {
                    if (!t.go._activeSelf || t.go.destroyed) return false;
                    if (t.parentT == null && t.go.isTemplate) return false;
                }
                return true;
            }
        }
        public void SetActive(bool value) { Engine.SetActive(this, value); }
        public void SetActiveRecursively(bool value)
        {
            foreach (Transform c in tr.children.ToArray()) c.go.SetActiveRecursively(value);
            SetActive(value);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (c.GetType().Name == type && !c.destroyed) return c;
            var t = Engine.FindType(type);
            return t == null ? null : GetComponent(t);
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) l.Add(t);
            return l.ToArray();
        }
        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) l.Add(c);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive, true);
            return l.Count > 0 ? l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive, false);
            return l.ToArray();
        }
        public Component GetComponentInChildren(Type type)
        {
            var l = new List<Component>();
            Collect(this, l, false, false);
            return l.Find(c => type.IsInstanceOfType(c));
        }
        private static void Collect<T>(GameObject g, List<T> l, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (c is T t && !c.destroyed) { l.Add(t); if (firstOnly) return; }
            foreach (var ch in g.tr.children.ToArray())
            {
                Collect(ch.go, l, includeInactive, firstOnly);
                if (firstOnly && l.Count > 0) return;
            }
        }
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentT)
            {
                if (!t.go.activeInHierarchy) continue;
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }
        public Component AddComponent(string className)
        {
            var t = Engine.FindType(className);
            if (t == null) { Debug.LogError("AddComponent: no class named " + className); return null; }
            return AddComponent(t);
        }

        public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = tr; t != null; t = t.parentT) any |= Messages.Send(t.go, methodName, value, value != null, SendMessageOptions.DontRequireReceiver);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = Broadcast(this, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        private static bool Broadcast(GameObject g, string m, object v)
        {
            bool any = Messages.Send(g, m, v, v != null, SendMessageOptions.DontRequireReceiver);
            foreach (var c in g.tr.children.ToArray()) any |= Broadcast(c.go, m, v);
            return any;
        }

        public static GameObject Find(string name) { return Engine.FindGameObject(name); }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.FindWithTag(tag); }
        public static GameObject FindWithTag(string tag) { return Engine.FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.FindAllWithTag(tag); }
        /// <summary>
        /// This stub adds only a MeshRenderer, whereas Unity's CreatePrimitive also adds a
        /// MeshFilter holding the primitive's mesh and a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<MeshRenderer>();
            return g;
        }
    }
}
