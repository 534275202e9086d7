// Stand-in for the Unity engine (UnityEngine): objects, components, the transform hierarchy and
// the script life cycle, as far as the game's scripts use them. Not Unity's code; Host.cs runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        public virtual string name { get; set; }

        static bool IsNull(Object aObject) => ReferenceEquals(aObject, null) || aObject._destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object aObject) => !IsNull(aObject);
        public override bool Equals(object aOther) => ReferenceEquals(this, aOther);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// ToString gives only the name; Unity adds the type in parentheses, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static Object Instantiate(Object aOriginal) => Instantiate<Object>(aOriginal);

        public static T Instantiate<T>(T aOriginal) where T : Object
        {
            // A ScriptableObject is copied member by member: its lists and arrays stay shared with
            // the original, and its name gains no (Clone). Unity gives the new instance its own
            // copy of the serialized data and a (Clone) name.
            if (aOriginal is ScriptableObject) return (T)aOriginal.MemberwiseClone();
            GameObject lSource = aOriginal is Component lComponent ? lComponent.gameObject : (GameObject)(Object)aOriginal;
            var lMap = new Dictionary<Object, Object>();
            GameObject lClone = CloneTree(lSource, null, lMap);
            var lCopies = new List<(Component, Component)>();
            foreach (var lPair in lMap)
                if (lPair.Key is Component lFrom && !(lFrom is Transform)) lCopies.Add((lFrom, (Component)lPair.Value));
            foreach (var (lFrom, lTo) in lCopies) CopySerializedFields(lFrom, lTo, lMap);
            foreach (var (lFrom, lTo) in lCopies) CopyEngineSettings(lFrom, lTo);
            Host.Sync(lClone);
            return aOriginal is Component ? (T)lMap[aOriginal] : (T)(Object)lClone;
        }

        static GameObject CloneTree(GameObject aSource, Transform aParent, Dictionary<Object, Object> aMap)
        {
            var lClone = new GameObject(aSource.name + (aParent == null ? "(Clone)" : "")) { tag = aSource.tag };
            lClone._activeSelf = aSource._activeSelf;
            lClone.transform.SetParent(aParent, false);
            lClone.transform.localPosition = aSource.transform.localPosition;
            lClone.transform.localScale = aSource.transform.localScale;
            lClone.transform.localEulerAngles = aSource.transform.localEulerAngles;
            aMap[aSource] = lClone;
            aMap[aSource.transform] = lClone.transform;
            foreach (Component lComponent in aSource._components)
                if (!(lComponent is Transform))
                {
                    aMap[lComponent] = lClone.AddComponentSilently(lComponent.GetType());
                    // like Unity, a component disabled on the prefab stays disabled on the clone
                    if (lComponent is Behaviour lBehaviour) ((Behaviour)aMap[lComponent])._enabled = lBehaviour._enabled;
                }
            foreach (Transform lChild in aSource.transform) CloneTree(lChild.gameObject, lClone.transform, aMap);
            return lClone;
        }

        // Like Unity, Instantiate copies the serialized fields only (public or [SerializeField]);
        // references into the cloned hierarchy point at the clone.
        static void CopySerializedFields(object aFrom, object aTo, Dictionary<Object, Object> aMap)
        {
            for (Type lType = aFrom.GetType(); lType != null && lType != typeof(Object); lType = lType.BaseType)
                foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((lField.IsPublic || lField.IsDefined(typeof(SerializeField))) && !lField.IsInitOnly && !lField.IsDefined(typeof(NonSerializedAttribute)))
                        lField.SetValue(aTo, CopyValue(lField.GetValue(aFrom), aMap));
        }

        // Like Unity, the engine's own components keep their settings: a clip, a sprite, a collider's size.
        static void CopyEngineSettings(Component aFrom, Component aTo)
        {
            if (aFrom is MonoBehaviour) return;
            for (Type lType = aFrom.GetType(); lType != typeof(Behaviour) && lType != typeof(Component); lType = lType.BaseType)
                foreach (PropertyInfo lProperty in lType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (lProperty.CanRead && lProperty.CanWrite) lProperty.SetValue(aTo, lProperty.GetValue(aFrom));
        }

        static object CopyValue(object aValue, Dictionary<Object, Object> aMap)
        {
            if (aValue is Object lObject) return aMap.TryGetValue(lObject, out Object lMapped) ? lMapped : lObject;
            if (aValue is Array lArray)
            {
                var lCopy = Array.CreateInstance(lArray.GetType().GetElementType(), lArray.Length);
                for (int i = 0; i < lArray.Length; i++) lCopy.SetValue(CopyValue(lArray.GetValue(i), aMap), i);
                return lCopy;
            }
            if (aValue is IList lList && aValue.GetType().IsGenericType)
            {
                var lCopy = (IList)Activator.CreateInstance(aValue.GetType());
                foreach (object lItem in lList) lCopy.Add(CopyValue(lItem, aMap));
                return lCopy;
            }
            // An object of a class without [Serializable] is handed over by reference, so clone
            // and original share it; Unity doesn't serialize such a field, which leaves the clone
            // whatever its initializer gives.
            if (aValue == null || aValue is string || aValue.GetType().IsValueType || !aValue.GetType().IsDefined(typeof(SerializableAttribute), false)) return aValue;
            object lClass = Activator.CreateInstance(aValue.GetType());
            CopySerializedFields(aValue, lClass, aMap);
            return lClass;
        }

        public static void Destroy(Object aObject)
        {
            // Destruction happens at once, OnDisable and OnDestroy included, whereas Unity waits
            // until the end of the frame. Destroying a Transform is ignored silently here; Unity
            // logs an error.
            if (aObject is GameObject lGameObject) Host.DestroyTree(lGameObject);
            else if (aObject is Component lComponent && !(aObject is Transform)) Host.DestroyComponent(lComponent);
        }

        public static void DontDestroyOnLoad(Object aTarget)
        {
            GameObject lGameObject = aTarget is Component lComponent ? lComponent.gameObject : aTarget as GameObject;
            // A child marks its whole root as kept; Unity applies DontDestroyOnLoad only to root
            // objects, and for a child it warns and keeps nothing.
            if (lGameObject != null) lGameObject.transform.root.gameObject._dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject lGameObject in Host.SceneObjects())
                if (lGameObject.activeInHierarchy && lGameObject.GetComponent<T>() is T lFound) return lFound;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        internal bool _isAsset;
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string aName, params Type[] aComponents)
        {
            name = aName;
            transform = new Transform { gameObject = this };
            _components.Add(transform);
            Host.Register(this);
            foreach (Type lType in aComponents) AddComponent(lType);
        }

        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool aValue)
        {
            if (_activeSelf == aValue) return;
            _activeSelf = aValue;
            Host.Sync(this);
        }

        /// <summary>
        /// An undefined tag just compares unequal here; Unity reports an error for a tag not
        /// defined in the project.
        /// </summary>
        public bool CompareTag(string aTag) => tag == aTag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type aType)
        {
            Component lComponent = AddComponentSilently(aType);
            Host.Sync(this);
            return lComponent;
        }

        internal Component AddComponentSilently(Type aType)
        {
            // UI components live on a RectTransform, which replaces the plain Transform.
            if ((aType == typeof(RectTransform) || aType.Namespace == "UnityEngine.UI" || aType == typeof(Canvas)) && !(transform is RectTransform))
            {
                var lRect = new RectTransform { gameObject = this };
                transform.MoveTo(lRect);
                _components[0] = transform = lRect;
                if (aType == typeof(RectTransform)) return lRect;
            }
            if (aType == typeof(RectTransform) || aType == typeof(Transform)) return transform;
            var lComponent = (Component)Activator.CreateInstance(aType);
            lComponent.gameObject = this;
            _components.Add(lComponent);
            return lComponent;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type aType)
        {
            foreach (Component lComponent in _components)
                if (aType.IsInstanceOfType(lComponent)) return lComponent;
            return null;
        }

        public void SendMessage(string aMethodName, object aValue = null)
        {
            bool lReceived = false;
            foreach (Component lComponent in _components.ToArray())
                if (lComponent is MonoBehaviour lBehaviour) lReceived |= Host.Call(lBehaviour, aMethodName, aValue, true);
            if (!lReceived) Debug.LogError("SendMessage " + aMethodName + " has no receiver!");
        }

        /// <summary>
        /// Only exact names match, so a path like "Parent/Child", which Unity's Find accepts, finds
        /// nothing.
        /// </summary>
        public static GameObject Find(string aName)
        {
            foreach (GameObject lGameObject in Host.SceneObjects())
                if (lGameObject.name == aName && lGameObject.activeInHierarchy) return lGameObject;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public bool CompareTag(string aTag) => gameObject.CompareTag(aTag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public void SendMessage(string aMethodName, object aValue = null) => gameObject.SendMessage(aMethodName, aValue);
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            // position only adds up the parents' local positions; Unity also applies each parent's
            // rotation and scale.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int aIndex) => _children[aIndex];
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void SetParent(Transform aParent) => SetParent(aParent, true);

        /// <summary>
        /// Only the world position is kept when aWorldPositionStays is true; Unity keeps world
        /// rotation and scale as well.
        /// </summary>
        public void SetParent(Transform aParent, bool aWorldPositionStays)
        {
            Vector3 lPosition = position;
            _parent?._children.Remove(this);
            _parent = aParent;
            _parent?._children.Add(this);
            if (aWorldPositionStays) position = lPosition;
        }

        // Hands place, hierarchy and children over to the RectTransform that replaces this one.
        internal void MoveTo(Transform aOther)
        {
            aOther.localPosition = localPosition;
            aOther.localScale = localScale;
            aOther._parent = _parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = aOther;
            foreach (Transform lChild in _children) { lChild._parent = aOther; aOther._children.Add(lChild); }
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Host.Sync(gameObject); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _live, _started;

        public Coroutine StartCoroutine(IEnumerator aRoutine) => Host.StartCoroutine(this, aRoutine);
        public Coroutine StartCoroutine(string aMethodName) => StartCoroutine((IEnumerator)Host.Method(GetType(), aMethodName, null).Invoke(this, null));
        public void StopCoroutine(Coroutine aRoutine) => Host.StopCoroutine(this, aRoutine, null);
        public void StopCoroutine(IEnumerator aRoutine) => Host.StopCoroutine(this, null, aRoutine);
        public void Invoke(string aMethodName, float aTime) => Host.Invoke(this, aMethodName, aTime);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type aType)
        {
            // Only OnEnable is called on the new asset; Unity calls Awake before it.
            var lAsset = (ScriptableObject)Activator.CreateInstance(aType);
            Host.Call(lAsset, "OnEnable", null, false);
            return lAsset;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
