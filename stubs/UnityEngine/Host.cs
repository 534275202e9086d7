// Stand-in for the Unity player itself (no Unity API: only the example and the tests call Host).
// It keeps the loaded objects, runs the life cycle, coroutines, Invoke, scene loads and tweens one
// frame per RunFrame, builds the scenes and prefabs that the host registers in code (the engine's
// scene and prefab assets are not written), and holds what a device would give: keys, pointer and
// network reachability.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour Target, string Method, float Time)> _invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Queue<string> _sceneLoads = new Queue<string>();
        static readonly List<AsyncOperation> _asyncLoads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _previousKeys = new HashSet<KeyCode>();
        internal static string _activeScene = "";
        // Above zero while a scene or a prefab is built: Awake and OnEnable wait until it is whole.
        static int _building;

        public static Vector3 MousePosition;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void SetKey(KeyCode aKey, bool aDown)
        {
            if (aDown) _keys.Add(aKey); else _keys.Remove(aKey);
        }

        /// <summary>What LoadScene(aName) builds; a scene never registered loads empty.</summary>
        public static void RegisterScene(string aName, Action aBuild) => _scenes[aName] = aBuild;

        /// <summary>Builds a prefab that Resources.Load(aName) returns: an asset, outside the scene.</summary>
        public static void RegisterPrefab(string aName, Func<GameObject> aBuild)
        {
            _building++;
            try { _prefabs[aName] = aBuild(); } finally { _building--; }
            MarkAsset(_prefabs[aName]);
        }

        static void MarkAsset(GameObject aGameObject)
        {
            aGameObject._isAsset = true;
            _objects.Remove(aGameObject);
            foreach (Transform lChild in aGameObject.transform) MarkAsset(lChild.gameObject);
        }

        public static void RunFrame(float aDeltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = Time.unscaledDeltaTime = aDeltaTime;
            Time.time += aDeltaTime;
            while (_sceneLoads.Count > 0) LoadNow(_sceneLoads.Dequeue());
            foreach (AsyncOperation lLoad in _asyncLoads.ToArray())
            {
                if (lLoad.progress < 0.9f) lLoad.progress = 0.9f;
                else if (lLoad.allowSceneActivation)
                {
                    _asyncLoads.Remove(lLoad);
                    LoadNow(lLoad._scene);
                    lLoad.progress = 1f;
                    lLoad.isDone = true;
                }
            }
            foreach (MonoBehaviour lBehaviour in Behaviours())
                if (lBehaviour._live && !lBehaviour._started) { lBehaviour._started = true; Call(lBehaviour, "Start", null, false); }
            // Only Start and Update are called each frame here; Unity also sends FixedUpdate and
            // LateUpdate, which no behaviour ever receives in this stub.
            foreach (MonoBehaviour lBehaviour in Behaviours())
                if (lBehaviour._live && lBehaviour._started) Call(lBehaviour, "Update", null, false);
            foreach (var lInvoke in _invokes.ToArray())
                if (lInvoke.Time <= Time.time && _invokes.Remove(lInvoke) && lInvoke.Target) Call(lInvoke.Target, lInvoke.Method, null, false);
            foreach (Coroutine lRoutine in _coroutines.ToArray())
                if (!lRoutine._done && Ready(lRoutine)) Step(lRoutine);
            LeanTween.Update(aDeltaTime);
            _previousKeys.Clear();
            _previousKeys.UnionWith(_keys);
        }

        /// <summary>Unloads everything, kept objects too, and forgets scenes, prefabs and settings.</summary>
        public static void Reset()
        {
            foreach (GameObject lGameObject in _objects.ToArray())
                if (lGameObject.transform.parent == null) DestroyTree(lGameObject);
            _objects.Clear(); _coroutines.Clear(); _invokes.Clear(); _scenes.Clear(); _sceneLoads.Clear();
            _asyncLoads.Clear(); _prefabs.Clear(); _keys.Clear(); _previousKeys.Clear();
            Resources._cache.Clear();
            LeanTween.Reset();
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            _activeScene = "";
            MousePosition = Vector3.zero;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Screen.SetResolution(1024, 768, true);
            Application.quitting = null;
        }

        internal static void Register(GameObject aGameObject) => _objects.Add(aGameObject);
        internal static GameObject[] SceneObjects() => _objects.ToArray();

        static IEnumerable<MonoBehaviour> Behaviours() =>
            _objects.ToArray().SelectMany(lGameObject => lGameObject._components.ToArray().OfType<MonoBehaviour>());

        internal static void LoadScene(string aName) => _sceneLoads.Enqueue(aName);

        internal static AsyncOperation LoadSceneAsync(string aName)
        {
            var lLoad = new AsyncOperation { _scene = aName };
            _asyncLoads.Add(lLoad);
            return lLoad;
        }

        static void LoadNow(string aName)
        {
            foreach (GameObject lGameObject in _objects.ToArray())
                if (lGameObject.transform.parent == null && !lGameObject._dontDestroyOnLoad) DestroyTree(lGameObject);
            _activeScene = aName;
            if (_scenes.TryGetValue(aName, out Action lBuild))
            {
                _building++;
                try { lBuild(); } finally { _building--; }
            }
            foreach (GameObject lGameObject in _objects.ToArray())
                if (lGameObject.transform.parent == null) Sync(lGameObject);
            SceneManager.RaiseSceneLoaded(new Scene(aName));
        }

        /// <summary>Runs Awake, OnEnable and OnDisable as the object's active and enabled states now ask.</summary>
        internal static void Sync(GameObject aGameObject)
        {
            if (_building > 0 || aGameObject._isAsset || aGameObject._destroyed) return;
            bool lActive = aGameObject.activeInHierarchy;
            foreach (Component lComponent in aGameObject._components.ToArray())
            {
                if (!(lComponent is MonoBehaviour lBehaviour) || lBehaviour._destroyed) continue;
                if (lActive && !lBehaviour._awoken) { lBehaviour._awoken = true; Call(lBehaviour, "Awake", null, false); }
                bool lLive = lActive && lBehaviour.enabled && lBehaviour._awoken && !lBehaviour._destroyed;
                if (lLive == lBehaviour._live) continue;
                lBehaviour._live = lLive;
                if (!lActive) StopCoroutines(lBehaviour);
                Call(lBehaviour, lLive ? "OnEnable" : "OnDisable", null, false);
            }
            foreach (Transform lChild in aGameObject.transform) Sync(lChild.gameObject);
        }

        internal static void DestroyTree(GameObject aGameObject)
        {
            if (aGameObject._destroyed) return;
            foreach (Transform lChild in aGameObject.transform) DestroyTree(lChild.gameObject);
            foreach (Component lComponent in aGameObject._components.ToArray()) DestroyComponent(lComponent);
            aGameObject._destroyed = true;
            aGameObject.transform._destroyed = true;
            aGameObject.transform.SetParent(null, false);
            _objects.Remove(aGameObject);
        }

        internal static void DestroyComponent(Component aComponent)
        {
            if (aComponent is MonoBehaviour lBehaviour && !lBehaviour._destroyed)
            {
                StopCoroutines(lBehaviour);
                _invokes.RemoveAll(lInvoke => lInvoke.Target == lBehaviour);
                if (lBehaviour._live) { lBehaviour._live = false; Call(lBehaviour, "OnDisable", null, false); }
                if (lBehaviour._awoken) Call(lBehaviour, "OnDestroy", null, false);
            }
            aComponent._destroyed = true;
            if (!(aComponent is Transform)) aComponent.gameObject._components.Remove(aComponent);
        }

        /// <summary>
        /// Calls the named method, public or private, with aValue when it takes one argument.
        /// Returns whether the target has such a method.
        /// </summary>
        internal static bool Call(object aTarget, string aName, object aValue, bool aWithValue)
        {
            MethodInfo lMethod = Method(aTarget.GetType(), aName, aValue);
            if (lMethod == null) return false;
            object[] lArguments = lMethod.GetParameters().Length == 1 ? new[] { aWithValue ? aValue : null } : null;
            // DoNotWrapExceptions lets a script's exception escape Call and end the RunFrame, load
            // or Reset that led to it; Unity logs the exception and goes on with the other
            // scripts.
            lMethod.Invoke(aTarget, BindingFlags.DoNotWrapExceptions, null, lArguments, null);
            return true;
        }

        internal static MethodInfo Method(Type aType, string aName, object aValue)
        {
            if (!_methods.TryGetValue((aType, aName), out MethodInfo[] lMethods))
            {
                var lFound = new List<MethodInfo>();
                for (Type lType = aType; lType != null && lType != typeof(MonoBehaviour); lType = lType.BaseType)
                    lFound.AddRange(lType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(lMethod => lMethod.Name == aName && lMethod.GetParameters().Length <= 1));
                _methods[(aType, aName)] = lMethods = lFound.ToArray();
            }
            MethodInfo lWithValue = lMethods.FirstOrDefault(lMethod => lMethod.GetParameters().Length == 1
                && (aValue == null ? !lMethod.GetParameters()[0].ParameterType.IsValueType : lMethod.GetParameters()[0].ParameterType.IsInstanceOfType(aValue)));
            MethodInfo lWithout = lMethods.FirstOrDefault(lMethod => lMethod.GetParameters().Length == 0);
            return aValue != null ? lWithValue ?? lWithout : lWithout ?? lWithValue;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour aOwner, IEnumerator aRoutine)
        {
            if (!aOwner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + aOwner.name + "' is inactive!");
                return null;
            }
            var lRoutine = new Coroutine { _owner = aOwner, _root = aRoutine };
            lRoutine._stack.Push(aRoutine);
            _coroutines.Add(lRoutine);
            Step(lRoutine);
            return lRoutine;
        }

        internal static void StopCoroutine(MonoBehaviour aOwner, Coroutine aRoutine, IEnumerator aEnumerator)
        {
            foreach (Coroutine lRoutine in _coroutines.ToArray())
                if (lRoutine._owner == aOwner && (lRoutine == aRoutine || lRoutine._root == aEnumerator)) Stop(lRoutine);
        }

        static void StopCoroutines(MonoBehaviour aOwner)
        {
            foreach (Coroutine lRoutine in _coroutines.ToArray())
                if (lRoutine._owner == aOwner) Stop(lRoutine);
        }

        static void Stop(Coroutine aRoutine)
        {
            aRoutine._done = true;
            _coroutines.Remove(aRoutine);
        }

        // Runs the routine to its next yield; a yielded enumerator runs nested, as in Unity.
        static void Step(Coroutine aRoutine)
        {
            while (!aRoutine._done)
            {
                if (aRoutine._stack.Count == 0) { Stop(aRoutine); return; }
                IEnumerator lTop = aRoutine._stack.Peek();
                if (!lTop.MoveNext()) { aRoutine._stack.Pop(); continue; }
                if (lTop.Current is IEnumerator lNested) { aRoutine._stack.Push(lNested); continue; }
                aRoutine._wait = lTop.Current;
                aRoutine._frame = Time.frameCount;
                if (lTop.Current is WaitForSeconds lWait) aRoutine._resumeTime = Time.time + lWait._seconds;
                return;
            }
        }

        static bool Ready(Coroutine aRoutine)
        {
            if (Time.frameCount <= aRoutine._frame) return false;
            switch (aRoutine._wait)
            {
                case WaitForSeconds _: return Time.time >= aRoutine._resumeTime - 1e-4f;
                case CustomYieldInstruction lCustom: return !lCustom.keepWaiting;
                case Coroutine lOther: return lOther._done;
                case AsyncOperation lLoad: return lLoad.isDone;
                default: return true;
            }
        }

        internal static void Invoke(MonoBehaviour aTarget, string aMethod, float aDelay) => _invokes.Add((aTarget, aMethod, Time.time + aDelay));
    }
}
