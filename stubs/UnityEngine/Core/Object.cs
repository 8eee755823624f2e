// Stand-in for Unity's object model: UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
// Lifecycle and frame loop live in Engine.cs; Instantiate's copy in Cloner.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public class Object
    {
        static int _nextId;
        internal int _id = ++_nextId;
        internal bool _destroyed;
        string _name;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => _name ?? "";
        internal virtual void SetName(string aName) => _name = aName;
        public int GetInstanceID() => _id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object aOther) => aOther is Object o ? this == o : aOther == null && !this;
        public override int GetHashCode() => _id;

        public static bool operator ==(Object a, Object b)
        {
            bool tANull = a is null || a._destroyed, tBNull = b is null || b._destroyed;
            if (tANull || tBNull) return tANull && tBNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;

        public static void Destroy(Object o) => Engine.Destroy(o);
        public static void DontDestroyOnLoad(Object o) => Engine.KeepOnLoad(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T tCopy = (T)Cloner.Clone(original, parent, true);
            Transform t = (tCopy as GameObject)?.transform ?? (tCopy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return tCopy;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.SceneComponents(false).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal Engine.SceneData _scene;
        /// <summary>
        /// A plain field that takes any text, where Unity's tag setter rejects a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _scene = Engine.NewObjectScene;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform._go = this;
            _components.Add(_transform);
            _scene?.roots.Add(this);
            foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && _scene != null && (_transform._parent == null || _transform._parent._go.activeInHierarchy);
        public SceneManagement.Scene scene => new SceneManagement.Scene(_scene);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool tWas = activeInHierarchy;
            _activeSelf = value;
            Engine.ActivityChanged(this, tWas);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type aType)
        {
            if (aType == typeof(RectTransform) && !(_transform is RectTransform))
            {
                RectTransform tRect = new RectTransform();
                tRect.CopyFrom(_transform);
                _components[_components.IndexOf(_transform)] = tRect;
                _transform = tRect;
                return tRect;
            }
            foreach (RequireComponent r in aType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type tReq in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (tReq != null && GetComponent(tReq) == null) AddComponent(tReq);
            Component c = (Component)Activator.CreateInstance(aType, true);
            c._go = this;
            _components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type aType) => _components.FirstOrDefault(c => !c._destroyed && aType.IsInstanceOfType(c));
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => All(includeInactive).OfType<T>().ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> tList = new List<T>();
            for (Transform t = _transform; t != null; t = t._parent)
                if (includeInactive || t._go.activeInHierarchy) tList.AddRange(t._go.GetComponents<T>());
            return tList.ToArray();
        }

        // Components of this object and its children, depth first (children only when active unless asked).
        internal IEnumerable<Component> All(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && _scene != null) yield break;
            foreach (Component c in _components.ToArray()) if (!c._destroyed) yield return c;
            foreach (Transform t in _transform._children.ToArray())
                foreach (Component c in t._go.All(includeInactive)) yield return c;
        }

        /// <summary>
        /// Compares the text only, without the error Unity reports when asked about a tag that is
        /// not defined.
        /// </summary>
        public bool CompareTag(string aTag) => tag == aTag;

        public void SendMessage(string aMethod, SendMessageOptions aOptions) => SendMessage(aMethod, null, aOptions);
        public void SendMessage(string aMethod, object aValue, SendMessageOptions aOptions = SendMessageOptions.RequireReceiver)
        {
            bool tFound = false;
            foreach (MonoBehaviour b in _components.OfType<MonoBehaviour>().ToArray())
                if (!b._destroyed && Engine.Call(b, aMethod, aValue)) tFound = true;
            if (!tFound && aOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + aMethod + " has no receiver!");
        }

    }

    public class Component : Object
    {
        internal GameObject _go;
        public GameObject gameObject => _go;
        public Transform transform => _go?._transform;
        internal override string GetName() => _go?.name ?? "";
        internal override void SetName(string aName) { if (_go != null) _go.name = aName; }

        public T GetComponent<T>() => _go.GetComponent<T>();
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _go.GetComponentsInParent<T>(includeInactive);
        public bool CompareTag(string aTag) => _go.CompareTag(aTag);
        public void SendMessage(string aMethod, SendMessageOptions aOptions) => _go.SendMessage(aMethod, null, aOptions);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool _awoken, _onEnabled, _started, _startQueued;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && _go != null && _go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutine(this, routine); }
        public void StopAllCoroutines() => Engine.StopCoroutine(this, null);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type aType)
        {
            ScriptableObject s = (ScriptableObject)Activator.CreateInstance(aType, true);
            s.name = "";
            Engine.Call(s, "Awake");
            Engine.Call(s, "OnEnable");
            return s;
        }
    }
}
