// Stand-in for the Unity player loop. Engine is the stand-in's own driver (no Unity API): it boots
// the stand-in on a data folder, runs frames in Unity's order and plays the user's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";
        /// <summary>The name of the scene that the game starts in.</summary>
        public const string FirstScene = "main";

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        internal static int deferAwake;
        internal static bool creatingAssets;
        internal static int frameCount;
        internal static System.Random random = new System.Random();

        /// <summary>
        /// Starts the engine afresh: every object of an earlier run is gone, the clock is at 0,
        /// Application.dataPath is dataPath (StreamingAssets under it) and PlayerPrefs are read
        /// from persistentDataPath.
        /// </summary>
        public static void Boot(string dataPath, string persistentDataPath, int? seed = null)
        {
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            ScreenCapture.pending.Clear();
            invocations.Clear();
            routines.Clear();
            pendingKeys.Clear();
            keysDown.Clear();
            deferAwake = 0;
            creatingAssets = false;
            frameCount = 0;
            Time.Reset();
            random = seed.HasValue ? new System.Random(seed.Value) : new System.Random();
            Application.dataPath = dataPath.Replace('\\', '/').TrimEnd('/');
            Application.persistentDataPath = persistentDataPath.Replace('\\', '/').TrimEnd('/');
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.Load();
            SceneManager.Reset();
            EngineReset?.Invoke();
        }

        /// <summary>Lets the other parts of the stand-in forget the earlier run.</summary>
        internal static event Action EngineReset;

        /// <summary>
        /// One frame of deltaTime seconds: Start, FixedUpdate, Update, coroutines, invokes,
        /// LateUpdate, physics, then the deferred destroys and screenshots.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.Advance(deltaTime);
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.awoken && !mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            // FixedUpdate is sent exactly once per frame, whatever deltaTime is. Unity instead
            // calls it on its fixed timestep, which can mean zero or several times in one frame,
            // and steps physics right after each call. In this stub, physics waits until after
            // LateUpdate.
            SendToRunning("FixedUpdate");
            SendToRunning("Update");
            RunRoutines();
            RunInvocations();
            SendToRunning("LateUpdate");
            Physics.Simulate();
            RunDestroys();
            ScreenCapture.WritePending();
        }

        /// <summary>The key counts as pressed (Input.GetKeyDown) during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        /// <summary>
        /// Presses the visible object of that name (the one drawn last): pointer down on its
        /// handlers, such as an EventTrigger, then a click, such as a Button's. False when no object
        /// of that name is visible.
        /// </summary>
        public static bool Press(string name)
        {
            GameObject target = Visible().LastOrDefault(o => o.name == name);
            if (target == null)
            {
                return false;
            }
            var eventData = new PointerEventData();
            try
            {
                // Handlers are looked up only on the target object's own components. Unity's event
                // system also walks up the parents to the first object that handles the event, so
                // a press on a child with no handler reaches its parent there but not here.
                foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>().Where(IsEnabled))
                {
                    handler.OnPointerDown(eventData);
                }
                foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>().Where(IsEnabled))
                {
                    handler.OnPointerClick(eventData);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        static bool IsEnabled(object component) => !(component is Behaviour b) || b.enabled;

        /// <summary>The texts on screen: those of the enabled Text components shown, in drawing order.</summary>
        public static List<string> VisibleTexts() =>
            Visible().SelectMany(o => o.GetComponents<Text>()).Where(t => t.enabled).Select(t => t.text).ToList();

        static IEnumerable<GameObject> Visible()
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent == null && Shown(o.transform)).ToList())
            {
                foreach (GameObject go in ActiveTree(root))
                {
                    yield return go;
                }
            }
        }

        /// <summary>Active and not shrunk to nothing.</summary>
        static bool Shown(Transform t) => t.gameObject.activeSelf && t.localScale.x != 0 && t.localScale.y != 0;

        static IEnumerable<GameObject> ActiveTree(GameObject go)
        {
            yield return go;
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                if (Shown(t.GetChild(i)))
                {
                    foreach (GameObject child in ActiveTree(t.GetChild(i).gameObject))
                    {
                        yield return child;
                    }
                }
            }
        }

        static void SendToRunning(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    Send(mb, message);
                }
            }
        }

        /// <summary>
        /// Calls the script's method of that name, if it has one (false when it has none); an
        /// exception is logged, as Unity does.
        /// </summary>
        internal static bool Send(MonoBehaviour target, string message, object argument = null)
        {
            MethodInfo method = FindMethod(target.GetType(), message);
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour mb && !component.gameObject.isAsset)
            {
                behaviours.Add(mb);
                if (deferAwake == 0 && component.gameObject.activeInHierarchy)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
            }
        }

        /// <summary>Sends Awake to the scripts under go that are active in the hierarchy and have not woken.</summary>
        internal static void Awaken(GameObject go)
        {
            if (deferAwake > 0 || go.isAsset || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                Awaken(t.GetChild(i).gameObject);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            pendingDestroys.Add(obj);
        }

        static void RunDestroys()
        {
            var due = pendingDestroys.ToList();
            pendingDestroys.Clear();
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Destroying a Transform falls through both branches and is silently dropped. Unity
            // refuses to destroy a Transform and logs an error instead.
            if (obj is GameObject go)
            {
                go.transform.Detach();
                DestroyTree(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                DestroyComponent(c);
            }
        }

        static void DestroyTree(GameObject go)
        {
            Transform t = go.transform;
            while (t.childCount > 0)
            {
                Transform child = t.GetChild(0);
                child.Detach();
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invocations.Add(new Invocation { target = target, method = method, time = Time.time + delay });
        }

        static void RunInvocations()
        {
            foreach (Invocation call in invocations.ToArray())
            {
                if (call.target == null)
                {
                    invocations.Remove(call);
                }
                else if (call.time <= Time.time)
                {
                    invocations.Remove(call);
                    if (!Send(call.target, call.method))
                    {
                        Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
                    }
                }
            }
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public Coroutine handle;
            public int startFrame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body, handle = new Coroutine(), startFrame = frameCount };
            if (Step(routine))
            {
                routines.Add(routine);
            }
            return routine.handle;
        }

        /// <summary>Runs the routine to its next yield; false once it has ended.</summary>
        static bool Step(Routine routine)
        {
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            routine.handle.done = !more;
            return more;
        }

        static bool IsWaiting(object current)
        {
            switch (current)
            {
                case CustomYieldInstruction custom:
                    return custom.keepWaiting;
                case AsyncOperation operation:
                    return !operation.isDone;
                case Coroutine coroutine:
                    return !coroutine.done;
                default:
                    return false;
            }
        }

        static void RunRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.owner == null || !routine.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                    routine.handle.done = true;
                }
                else if (routine.startFrame != frameCount && !IsWaiting(routine.body.Current) && !Step(routine))
                {
                    routines.Remove(routine);
                }
            }
        }
    }
}
