// Stand-in for the game engine (UnityEngine): the engine's own loop, which no script calls. It runs
// the frames (Awake, OnEnable, Start, Update, coroutines, end-of-frame destroys, scene loads) at a
// fixed 1/60 s of game time, keeps the scene builders that the host registers, delivers a pointer
// drag as the engine's input module does, and resets to an empty world for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static bool building;

        internal static double time;
        internal static int frame;

        /// <summary>Exceptions that scripts threw; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        internal static void LoadScene(string name) => pendingScene = name;

        /// <summary>An empty world, as at program start: preferences are read again from their file.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToList()) Remove(g);
            objects.Clear();
            components.Clear();
            doomed.Clear();
            kept.Clear();
            routines.Clear();
            Errors.Clear();
            pendingScene = null;
            time = 0;
            frame = 0;
            Random.Seed(1);
            PlayerPrefs.Forget();
        }

        public static void Run(float seconds)
        {
            for (var i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
        }

        /// <summary>
        /// Only Awake, OnEnable, Start and Update are ever sent, plus coroutine steps. The engine
        /// would also call FixedUpdate and LateUpdate, and those never run here.
        /// </summary>
        public static void Frame()
        {
            frame++;
            time += FrameTime;
            var behaviours = components.OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => Runs(b) && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours.Where(b => Runs(b) && b.started)) Call(b, "Update");
            foreach (var r in routines.ToList())
            {
                if (r.owner.marked || r.owner.go.marked) routines.Remove(r);
                else if (r.frame < frame && r.Ready && !Step(r)) routines.Remove(r);
            }
            EndOfFrame();
            if (pendingScene != null) Load();
        }

        static bool Runs(MonoBehaviour b) => b.awoken && b.enabled && !b.marked && !b.go.marked && b.go.activeInHierarchy;

        static void Load()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var g in objects.Where(o => o.transform.parent is null && !kept.Contains(o)).ToList()) Destroy(g);
            EndOfFrame();
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (var c in components.ToList()) if (c.go.activeInHierarchy) Awaken(c);
        }

        internal static void Activate(GameObject g)
        {
            if (building) return;
            foreach (var c in g.components.ToList()) Awaken(c);
            foreach (var child in g.transform.children.ToList()) if (child.go.activeSelf) Activate(child.go);
        }

        /// <summary>
        /// Unlike the engine, no OnDisable is sent; only the flag is cleared, so OnEnable is called
        /// again when the object is reactivated.
        /// </summary>
        internal static void Deactivate(GameObject g)
        {
            // As in the engine, an object's coroutines stop when it is deactivated.
            routines.RemoveAll(r => r.owner.go == g);
            foreach (var c in g.components) c.enabledCalled = false;
            foreach (var child in g.transform.children) Deactivate(child.go);
        }

        static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        /// <summary>The engine calls its messages by name, private or public.</summary>
        static void Call(Component c, string message)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            Guard(() => method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        static bool Guard(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Errors.Add(e);
                Debug.LogError(e);
                return false;
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner, iterator = routine };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r)
        {
            var more = false;
            if (!Guard(() => more = r.iterator.MoveNext()) || !more) return false;
            r.wait = r.iterator.Current;
            r.frame = frame;
            r.since = time;
            return true;
        }

        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator iterator;
            public object wait;
            public int frame;
            public double since;

            public bool Ready => wait switch
            {
                WaitForSeconds w => time - since >= w.seconds - 1e-6,
                CustomYieldInstruction c => !c.keepWaiting,
                AsyncOperation a => a.isDone,
                _ => true
            };
        }

        internal static void Destroy(Object obj)
        {
            if (!obj || obj.marked) return;
            if (obj is GameObject g) Mark(g);
            obj.marked = true;
            doomed.Add(obj);
        }

        static void Mark(GameObject g)
        {
            g.marked = true;
            foreach (var child in g.transform.children) Mark(child.go);
        }

        /// <summary>
        /// Destroyed behaviours are removed without any OnDisable or OnDestroy call, both of which
        /// the engine sends.
        /// </summary>
        static void EndOfFrame()
        {
            foreach (var obj in doomed.ToList())
            {
                if (obj is GameObject g)
                {
                    g.transform.parentTransform?.children.Remove(g.transform);
                    Remove(g);
                }
                else if (obj is Component c && !c.destroyed)
                {
                    c.destroyed = true;
                    c.go.components.Remove(c);
                    components.Remove(c);
                }
            }
            doomed.Clear();
        }

        static void Remove(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components)
            {
                c.destroyed = true;
                components.Remove(c);
            }
            objects.Remove(g);
            kept.Remove(g);
            foreach (var child in g.transform.children) Remove(child.go);
        }

        internal static void Keep(Object target)
        {
            var t = (target as GameObject ?? (target as Component)?.gameObject)?.transform;
            while (!(t?.parent is null)) t = t.parent;
            if (!(t is null)) kept.Add(t.go);
        }

        /// <summary>
        /// Clones the original's whole object with its children and components. Component fields
        /// are copied as the engine serializes them (the engine's own, public or [SerializeField]);
        /// references inside the cloned tree point at the clones.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Clone(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (var t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || !(t.Assembly == typeof(Host).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                        var value = f.GetValue(pair.Key);
                        if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                        f.SetValue(pair.Value, value);
                    }
            if (!(parent is null)) clone.transform.SetParent(parent, false);
            else if (clone.activeInHierarchy) Activate(clone);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name + "(Clone)") { activeSelf = source.activeSelf };
            var from = (RectTransform)source.transform;
            var to = (RectTransform)clone.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            map[source] = clone;
            map[from] = to;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childClone = Clone(child.go, map).transform;
                childClone.parentTransform = to;
                to.children.Add(childClone);
            }
            return clone;
        }

        /// <summary>Every active object with an enabled Image under the point, topmost first.</summary>
        internal static List<GameObject> RaycastAll(Vector2 point)
        {
            var hits = new List<GameObject>();
            foreach (var root in objects.Where(o => o.transform.parent is null).ToList()) Raycast(root.transform, point, hits);
            hits.Reverse();
            return hits;
        }

        static void Raycast(Transform t, Vector2 point, List<GameObject> hits)
        {
            var g = t.go;
            var group = g.GetComponent<CanvasGroup>();
            if (!g.activeSelf || (!(group is null) && !group.blocksRaycasts)) return;
            var image = g.GetComponent<UI.Image>();
            // Only the Image's enabled flag is checked; the engine's graphic raycaster also skips
            // graphics whose raycastTarget is off.
            if (!(image is null) && image.enabled && ((RectTransform)t).Contains(point)) hits.Add(g);
            foreach (var child in t.children) Raycast(child, point, hits);
        }

        static T Handler<T>(GameObject hit) where T : class => hit?.transform.GetComponentInParent<T>();

        /// <summary>
        /// A pointer drag from one point to another, as the engine's input module delivers it: begin
        /// on what the pointer hits first, then drag in steps with enter and exit on what lies
        /// under the pointer, drop, end. False when nothing under the start point can be dragged.
        /// </summary>
        public static bool Drag(Vector2 from, Vector2 to, int steps = 5)
        {
            // The whole drag happens inside this one call with no frames run between its steps,
            // whereas the engine spreads a drag over many frames. No pointer-down, click or drag
            // threshold is involved.
            var begin = Handler<IBeginDragHandler>(RaycastAll(from).FirstOrDefault());
            if (begin == null) return false;
            var data = new PointerEventData(EventSystem.current) { position = from, pointerDrag = ((Component)begin).gameObject };
            Guard(() => begin.OnBeginDrag(data));
            var hovered = new List<GameObject>();
            for (var i = 1; i <= steps; i++)
            {
                data.position = from + (to - from) * ((float)i / steps);
                var under = new List<GameObject>();
                for (var t = RaycastAll(data.position).FirstOrDefault()?.transform; !(t is null); t = t.parent) under.Add(t.go);
                foreach (var g in hovered.Except(under)) Guard(() => g.GetComponent<IPointerExitHandler>()?.OnPointerExit(data));
                foreach (var g in under.Except(hovered)) Guard(() => g.GetComponent<IPointerEnterHandler>()?.OnPointerEnter(data));
                hovered = under;
                Guard(() => data.pointerDrag.GetComponent<IDragHandler>()?.OnDrag(data));
            }
            Guard(() => Handler<IDropHandler>(RaycastAll(to).FirstOrDefault())?.OnDrop(data));
            Guard(() => data.pointerDrag.GetComponent<IEndDragHandler>()?.OnEndDrag(data));
            return true;
        }
    }
}
