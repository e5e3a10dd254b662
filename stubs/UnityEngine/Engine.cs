// Stand-in for the Unity engine (UnityEngine): the player loop (Host), lifetimes by reflection, coroutines, destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        public static bool Paced = true;
        public static string PersistentDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "data");
        public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static Vector3 MousePosition;
        public static bool MouseDown;
        public static string PressButton;
        public static List<string> GuiLabels = new List<string>();
        public static bool QuitRequested;
        public static List<string> Lines = new List<string>();
        public static List<Exception> Exceptions = new List<Exception>();
        static readonly Stopwatch pace = Stopwatch.StartNew();
        static long due;

        public static void SetScreen(int w, int h) { Screen.width = w; Screen.height = h; }
        public static void Report(string line) { lock (Lines) Lines.Add(line); Console.Out.WriteLine(line); }
        public static List<GameObject> AllObjects() => Engine.objects.Where(g => !g.destroyed).ToList();

        public static void Reset()
        {
            foreach (var g in Engine.objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            Engine.objects.Clear(); Engine.coroutines.Clear(); Object.destroyQueue.Clear();
            Time.time = 0; Time.frameCount = 0;
            MouseDown = false; MousePosition = Vector3.zero; Input.Clear();
            GuiLabels.Clear(); PressButton = null; QuitRequested = false; Gizmos.Lines.Clear();
            lock (Lines) Lines.Clear();
            Exceptions.Clear();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            long start = pace.ElapsedTicks;
            // Each frame advances time by exactly 1/60 of a second, whatever time really passed,
            // unlike Unity, where deltaTime is the measured frame time; the pacing at the end only
            // sleeps to keep frames near that rate.
            Time.deltaTime = 1f / 60f;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.Step(MouseDown, MousePosition);

            foreach (var c in Engine.Live())
                if (!c.started && c.awoken && !c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                {
                    c.started = true;
                    var m = Engine.Find(c.GetType(), "Start", 0);
                    if (m == null) continue;
                    if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { if (Engine.Run(c, m) is IEnumerator e) Engine.StartCoroutine((MonoBehaviour)c, e); }
                    else Engine.Run(c, m);
                }
            Engine.Each("Update");
            Engine.StepCoroutines();
            Engine.Each("LateUpdate");
            GuiLabels.Clear();
            string pressed = PressButton;
            // OnGUI runs once per frame here, unlike Unity, which calls it at least twice per
            // frame (for layout and repaint) and again for each input event; a PressButton still
            // unchanged after this pass is cleared, so it lasts one frame.
            Engine.Each("OnGUI");
            if (PressButton == pressed) PressButton = null;
            while (Object.destroyQueue.Count > 0)
            {
                var o = Object.destroyQueue[0];
                Object.destroyQueue.RemoveAt(0);
                Engine.DestroyNow(o);
            }
            if (Paced)
            {
                long frame = Stopwatch.Frequency / 60;
                if (start - due > frame) due = start;  // the host was idle: start a new schedule
                due += frame;
                long left = due - pace.ElapsedTicks;
                if (left > 0) Thread.Sleep((int)Math.Ceiling(left * 1000.0 / Stopwatch.Frequency));
            }
        }
    }

    static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Most derived method of that name taking n parameters, whatever its visibility.
        internal static MethodInfo Find(Type type, string name, int n)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name, n), out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == n);
                return cache[(type, name, n)] = m;
            }
        }

        internal static object Run(Component c, MethodInfo m, object[] args = null)
        {
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
            catch (Exception e) { Fail(e); }
            return null;
        }
        internal static void Fail(Exception e)
        {
            Host.Exceptions.Add(e);
            Host.Report(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
        internal static void Invoke(Component c, string name) { var m = Find(c.GetType(), name, 0); if (m != null) Run(c, m); }

        // SendMessage: a method of that name with no parameter, or one that takes the value.
        internal static bool Call(Component c, string name, object value)
        {
            var m1 = Find(c.GetType(), name, 1);
            if (m1 != null && (value == null ? !m1.GetParameters()[0].ParameterType.IsValueType || Find(c.GetType(), name, 0) == null
                                              : m1.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                var pt = m1.GetParameters()[0].ParameterType;
                Run(c, m1, new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) });
                return true;
            }
            var m0 = Find(c.GetType(), name, 0);
            if (m0 == null) return false;
            Run(c, m0);
            return true;
        }

        // Snapshot: what is created during a pass waits for the next one.
        internal static List<Component> Live() => objects.Where(g => !g.destroyed).SelectMany(g => g.components).ToList();

        internal static void Each(string name)
        {
            foreach (var c in Live())
                if (c.started && (!(c is Behaviour b) || b.enabled) && !c.destroyed && c.go.activeInHierarchy)
                {
                    var m = Find(c.GetType(), name, 0);
                    if (m != null) Run(c, m);
                }
        }

        internal static void Wake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Invoke(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.destroyed) Invoke(c, "OnEnable");
        }

        internal static void ActivationChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now != was) Walk(g, now);
        }
        static void Walk(GameObject g, bool on)
        {
            if (!g.selfActive) return;
            foreach (var c in g.components.ToArray())
            {
                if (c.destroyed) continue;
                if (on) { if (!c.awoken) Wake(c); else if (c is Behaviour b && b.enabled) Invoke(c, "OnEnable"); }
                else if (c is Behaviour b && b.enabled && c.awoken) Invoke(c, "OnDisable");
            }
            foreach (var ch in g.transform.children.ToArray()) Walk(ch.go, on);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var ch in g.transform.children.ToArray()) DestroyNow(ch.go);
                bool active = g.activeInHierarchy;
                foreach (var c in g.components.ToArray()) Gone(c, active);
                g.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c && !(c is Transform))
            {
                Gone(c, c.go.activeInHierarchy);
                c.go.components.Remove(c);
            }
            else if (!(o is Transform)) o.destroyed = true;
        }
        static void Gone(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active && c.awoken && c is Behaviour b && b.enabled) Invoke(c, "OnDisable");
            if (c.awoken) Invoke(c, "OnDestroy");
            c.destroyed = true;
            foreach (var co in coroutines) if (co.owner == c) co.done = true;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var found)) return found;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in SafeTypes(a))
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return types[name] = t;
            return null;
        }
        static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        // Coroutines: started at once up to the first yield, then resumed once a frame after Update.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(e);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case null: return Time.frameCount > co.waitFrame;
                case WaitForSeconds _: return Time.time >= co.waitUntil;
                case WWW w: return w.isDone;
                case Coroutine other: return other.done;
                // Any other yielded object, including one that stands for end of frame or fixed
                // update, resumes on the next frame here, unlike Unity, which resumes
                // WaitForEndOfFrame later in the same frame and WaitForFixedUpdate after the next
                // physics step.
                default: return Time.frameCount > co.waitFrame;
            }
        }
        static void Advance(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Fail(ex); co.done = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds ws) co.waitUntil = Time.time + ws.seconds;
                return;
            }
            co.done = true;
        }
        internal static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && (co.owner.destroyed || co.owner.go != null && !co.owner.go.activeInHierarchy)) co.done = true;
                if (!co.done && Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
