// Stand-in for Unity's GameObject: a named node of the scene holding a Transform and components.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [System.NonSerialized] internal List<Component> m_Components = new List<Component>();
        [System.NonSerialized] internal bool m_bKeepOnLoad;
        [System.NonSerialized] internal bool m_bPrefab;
        [System.NonSerialized] internal bool m_bWasActive;
        bool m_bActiveSelf = true;
        Transform m_Transform;

        public int layer;
        public string tag = "Untagged";
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params System.Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            Engine.Register(this);
            foreach (System.Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool bPrefab)
        {
            this.name = name;
            m_bPrefab = bPrefab;
            m_Transform = new Transform();
            Attach(m_Transform);
            Engine.Register(this);
        }

        internal void Attach(Component c) { c.m_GameObject = this; m_Components.Add(c); }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_bActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!m_bActiveSelf || m_bPrefab || m_bDestroyed) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_bActiveSelf == value) return;
            m_bActiveSelf = value;
            Engine.ActiveChanged(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(System.Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            Component c = (Component)System.Activator.CreateInstance(type, true);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t && c) return t;
            return default(T);
        }
        public Component GetComponent(System.Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (c.GetType().Name == type && c) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => c).OfType<T>().ToArray(); }
        public Component[] GetComponents(System.Type type) { return m_Components.Where(c => c && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.InPrefab) return;
            if (!includeInactive && !go.m_bActiveSelf) return;
            foreach (Component c in go.m_Components) if (c is T t && c) found.Add(t);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Collect(child.gameObject, includeInactive, found);
        }
        internal bool InPrefab
        {
            get { for (Transform t = m_Transform; t != null; t = t.parent) if (t.gameObject.m_bPrefab) return true; return false; }
        }
        public T GetComponentInParent<T>()
        {
            // This stub searches parents whether or not they are active. Unity's
            // GetComponentInParent without arguments returns only components on active objects.
            for (Transform t = m_Transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null); }
        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value); }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] path = name.Trim('/').Split('/');
                foreach (GameObject go in Engine.LiveObjects())
                    if (go.transform.parent == null && go.name == path[0] && go.activeInHierarchy)
                    {
                        Transform t = go.transform.Find(string.Join("/", path.Skip(1)));
                        if (path.Length == 1) return go;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in Engine.LiveObjects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        /// <summary>
        /// This stub returns null for a tag that is not defined. Unity throws for a tag missing
        /// from the project's tag list.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveObjects()) if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        /// <summary>
        /// This stub returns an empty array for a tag that is not defined. Unity throws in that
        /// case.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // This stub gives the primitive an empty mesh. Unity gives it the built-in mesh of its
            // shape.
            go.AddComponent<MeshFilter>().mesh = new Mesh();
            go.AddComponent<MeshRenderer>();
            // In this stub Capsule, Cylinder and Cube get a BoxCollider, and Plane and Quad get
            // none. Unity gives Capsule and Cylinder a CapsuleCollider, and Plane and Quad a
            // MeshCollider.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type != PrimitiveType.Quad && type != PrimitiveType.Plane) go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
