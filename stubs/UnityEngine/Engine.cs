// Stand-in for the Unity player loop (not Unity): the host's side of the engine. It keeps the live
// objects, calls the lifecycle methods by name (Awake, Start, FixedUpdate, Update, coroutines,
// animators, LateUpdate, then the frame's destroys), loads the scenes the host registers and feeds
// input, focus and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _loading;
        private static string _pendingScene;
        private static float _fixedTime;

        internal class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public float WaitUntil;
            public bool Stopped;
        }

        private static readonly List<Routine> Routines = new List<Routine>();

        /// <summary>Name of the scene on screen.</summary>
        public static string ActiveScene { get; private set; }

        /// <summary>Registers the builder that creates the objects of a scene loaded by name.</summary>
        public static void RegisterScene(string name, Action build) => Scenes[name] = build;

        /// <summary>Marks an object and its children as a prefab: it runs no lifecycle until instantiated.</summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.isPrefabRoot = true;
            return gameObject;
        }

        /// <summary>The live objects of the scene, roots and children, in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects => Objects.Where(o => !o.destroyed && !o.IsPrefab).ToList();

        internal static void Register(GameObject gameObject) => Objects.Add(gameObject);

        public static void LoadScene(string name)
        {
            if (!Scenes.TryGetValue(name, out var build)) throw new ArgumentException("No scene registered as " + name);
            foreach (var gameObject in Objects.ToList()) DestroyNow(gameObject);
            Objects.Clear();
            Routines.Clear();
            DestroyQueue.Clear();
            ActiveScene = name;
            _loading++;
            try { build(); }
            finally { _loading--; }
            foreach (var gameObject in Objects.ToList()) if (gameObject.transform.parent == null) Awaken(gameObject);
        }

        internal static void RequestScene(string name) => _pendingScene = name;

        /// <summary>Runs one frame of the given real time in seconds.</summary>
        public static void Step(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            foreach (var behaviour in Snapshot())
            {
                if (behaviour.started || !behaviour.awoken || !behaviour.IsActiveAndEnabled) continue;
                behaviour.started = true;
                if (Call(behaviour, "Start") is IEnumerator routine) StartRoutine((MonoBehaviour)behaviour, routine);
            }

            _fixedTime += Time.deltaTime;
            while (_fixedTime >= Time.fixedDeltaTime)
            {
                _fixedTime -= Time.fixedDeltaTime;
                CallAll("FixedUpdate");
            }

            CallAll("Update");
            foreach (var routine in Routines.ToList())
                if (!routine.Stopped && routine.Owner.IsActiveAndEnabled && Time.time >= routine.WaitUntil) Advance(routine);
            Routines.RemoveAll(r => r.Stopped || r.Owner.IsDestroyed);
            foreach (var animator in Snapshot().OfType<Animator>())
                if (animator.IsActiveAndEnabled) Guard(() => animator.Advance(animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime));
            CallAll("LateUpdate");

            foreach (var obj in DestroyQueue.ToList()) DestroyNow(obj);
            DestroyQueue.Clear();
            Behaviours.RemoveAll(b => b.IsDestroyed);
            Objects.RemoveAll(o => o.destroyed);

            if (_pendingScene != null)
            {
                var scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>
        /// Takes the application to the background (false) or back, as on a phone: every live behaviour gets
        /// OnApplicationFocus(false) then OnApplicationPause(true), and on return OnApplicationPause(false) then OnApplicationFocus(true).
        /// </summary>
        public static void SetFocus(bool hasFocus)
        {
            foreach (var method in hasFocus ? new[] { "OnApplicationPause", "OnApplicationFocus" } : new[] { "OnApplicationFocus", "OnApplicationPause" })
                foreach (var behaviour in Snapshot().OfType<MonoBehaviour>())
                    if (behaviour.IsActiveAndEnabled) Call(behaviour, method, method == "OnApplicationFocus" ? hasFocus : !hasFocus);
        }

        internal static void Awaken(GameObject gameObject)
        {
            if (_loading > 0 || gameObject.destroyed || gameObject.IsPrefab || !gameObject.activeInHierarchy) return;
            foreach (var component in gameObject.components.ToList().OfType<Behaviour>())
            {
                if (component.awoken || component.IsDestroyed) continue;
                component.awoken = true;
                Behaviours.Add(component);
                // Only Awake is sent here: OnEnable is never called by this stub, unlike Unity,
                // which calls it right after Awake for an enabled behaviour.
                if (component is MonoBehaviour) Call(component, "Awake");
            }
            foreach (Transform child in gameObject.transform) Awaken(child.gameObject);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body };
            owner.routines.Add(routine);
            Routines.Add(routine);
            Advance(routine);
            return new Coroutine();
        }

        private static void Advance(Routine routine)
        {
            bool more = false;
            Guard(() => more = routine.Body.MoveNext());
            if (!more) { routine.Stopped = true; return; }
            // Only WaitForSeconds delays a coroutine; any other yielded value, including a nested
            // IEnumerator or Coroutine, resumes it next frame, unlike Unity, which waits for a
            // nested coroutine to finish.
            routine.WaitUntil = routine.Body.Current is WaitForSeconds wait ? Time.time + wait.Seconds : 0;
        }

        internal static void DestroyLater(Object obj)
        {
            if (!DestroyQueue.Contains(obj)) DestroyQueue.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is Component component && !(obj is Transform))
            {
                // No OnDisable or OnDestroy is sent when a component or object is destroyed here,
                // unlike Unity, which calls both.
                component.destroyed = true;
                return;
            }
            var gameObject = obj as GameObject ?? (obj as Transform)?.gameObject;
            if (gameObject == null) { obj.destroyed = true; return; }
            foreach (Transform child in gameObject.transform) DestroyNow(child.gameObject);
            gameObject.transform.parentValue?.children.Remove(gameObject.transform);
            gameObject.destroyed = true;
            foreach (var c in gameObject.components) c.destroyed = true;
        }

        private static List<Behaviour> Snapshot() => Behaviours.ToList();

        private static void CallAll(string method)
        {
            foreach (var behaviour in Snapshot())
                if (behaviour is MonoBehaviour && behaviour.started && behaviour.IsActiveAndEnabled) Call(behaviour, method);
        }

        /// <summary>Calls a method by name, declared public or not, on the behaviour's class or a base, as Unity does.</summary>
        internal static object Call(Object target, string method, params object[] args)
        {
            var info = Find(target.GetType(), method, args.Length);
            if (info == null) return null;
            object result = null;
            Guard(() => result = info.Invoke(target, info.GetParameters().Length == 0 ? null : args));
            return result;
        }

        internal static MethodInfo Find(Type type, string method, int argCount)
        {
            var key = (type, method + "/" + argCount);
            if (Methods.TryGetValue(key, out var info)) return info;
            for (var t = type; t != null && info == null; t = t.BaseType)
                info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == argCount);
            return Methods[key] = info;
        }

        private static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }
    }
}
