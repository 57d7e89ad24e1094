// Stand-in for Unity's player loop: the host-driven frame (messages, coroutines, physics step, destroys) and object registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

#pragma warning disable SYSLIB0050
namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameLength = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();

        /// <summary>
        /// Only these seven messages are ever sent. Unlike Unity, OnEnable, OnDisable and the
        /// collision and trigger callbacks never run, so a behaviour that is switched off or
        /// destroyed gets no OnDisable before OnDestroy.
        /// </summary>
        private enum Msg { Awake, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDestroy }
        private static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();

        // Host API ------------------------------------------------------------------------------------

        // Destroys every object at once (except DontDestroyOnLoad ones and Resources assets); fresh scene; resets timeScale, Random, Input, GUI.
        public static void Reset(int seed = 0)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.asset && go.sceneData != SceneManager.ddol) DestroyNow(go);
            doomed.Clear();
            coroutines.RemoveAll(c => c.done);
            Sweep();
            SceneManager.ResetScenes();
            Time.Reset();
            Random.InitState(seed);
            Input.Reset();
            GUI.Reset();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.live && !mb.started && !mb.destroyed) CallStart(mb);
            // FixedUpdate runs exactly once per frame, and physics steps by the scaled frame time,
            // even at a timeScale of 0. Unity runs FixedUpdate on its own fixed step, as often as
            // the elapsed time needs, and not at all while time is stopped.
            Phase(Msg.FixedUpdate);
            Rigidbody2D.Simulate(Time.deltaTime);
            Phase(Msg.Update);
            StepCoroutines();
            Phase(Msg.LateUpdate);
            GUI.BeginPass();
            // OnGUI runs once per frame here, whereas Unity calls it once for each GUI event, so
            // at least for layout and for repaint every frame.
            try { Phase(Msg.OnGUI); }
            finally { GUI.EndPass(); }
            RunDestroys();
            Sweep();
        }

        // Messages (found by name, private ones too, the most derived first) ------------------------------

        private static MethodInfo[] Messages(Type type)
        {
            if (messages.TryGetValue(type, out MethodInfo[] found)) return found;
            string[] names = Enum.GetNames(typeof(Msg));
            found = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
                for (Type t = type; found[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[type] = found;
        }

        private static void Send(MonoBehaviour mb, Msg msg) => Invoke(mb, Messages(mb.GetType())[(int)msg]);

        // Like Unity, an exception in a message is logged and the frame goes on.
        private static void Invoke(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null) return;
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        private static void CallStart(MonoBehaviour mb)
        {
            mb.started = true;
            Send(mb, Msg.Start);
        }

        private static void Phase(Msg msg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.live) continue;
                MethodInfo m = Messages(mb.GetType())[(int)msg];
                if (!mb.started) CallStart(mb);
                if (msg == Msg.OnGUI) GUI.ResetState();
                if (mb.live && !mb.destroyed) Invoke(mb, m);
            }
        }

        // Awake, and live or not, as the object or behaviour turns on or off.
        internal static void RefreshBehaviour(MonoBehaviour mb, bool active)
        {
            if (mb.destroyed) return;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, Msg.Awake);
                active = mb.owner.activeInHierarchy;
            }
            mb.live = active && mb.isEnabled && !mb.destroyed;
            if (!active) StopCoroutines(mb);
        }

        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) RefreshBehaviour(mb, go.activeInHierarchy);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static object Create(Type type) => Activator.CreateInstance(type, true);

        // Coroutines ----------------------------------------------------------------------------------

        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.Stop(); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = cur;
                c.frame = Time.frameCount;
                if (cur is WaitForSeconds ws) c.until = Time.timeD + ws.seconds;
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.frame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.timeD + 1e-6 >= c.until;
                // Any yield other than WaitForSeconds or a nested enumerator resumes after the
                // next frame's Update. A WaitForEndOfFrame therefore comes back later than in
                // Unity, which resumes it at the end of the same frame.
                default: return true;
            }
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.owner.activeInHierarchy) { c.Stop(); continue; }
                if (Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines) if (c.owner == mb) c.Stop();
        }

        // Destruction ---------------------------------------------------------------------------------

        private static void RunDestroys()
        {
            while (true)
            {
                List<KeyValuePair<Object, double>> due = doomed.Where(d => d.Value <= Time.timeD + 1e-6).ToList();
                if (due.Count == 0) return;
                doomed.RemoveAll(d => d.Value <= Time.timeD + 1e-6);
                foreach (KeyValuePair<Object, double> d in due) DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Dying(mb);
                c.owner.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        private static void Dying(MonoBehaviour mb)
        {
            mb.live = false;
            StopCoroutines(mb);
            if (mb.awoken) Send(mb, Msg.OnDestroy);
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.dying) return;
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree) g.dying = true;
            go.transform.SetParentRaw(null);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb) mb.live = false;
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb) Dying(mb);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.transform.children) Collect(t.gameObject, into);
        }

        private static void Sweep()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // Instantiate ---------------------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            SceneData target = parent != null ? null : SceneManager.Target;
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            copy.sceneData = target;
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);

            Transform t = copy.transform;
            if (parent != null) t.SetParentRaw(parent);
            else
            {
                t.position = src.transform.position;
                t.rotation = src.transform.rotation;
            }
            if (pos.HasValue) t.position = pos.Value;
            if (rot.HasValue) t.rotation = rot.Value;
            Refresh(copy);
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(src.name) { tag = src.tag };
            copy.SetActiveRaw(src.activeSelf);
            map[src] = copy;
            Transform st = src.transform, ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[st] = ct;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Create(c.GetType());
                n.Attach(copy);
                map[c] = n;
            }
            foreach (Transform child in st.children.ToArray())
            {
                if (child.destroyed) continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParentRaw(ct);
            }
            return copy;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).isEnabled = sb.isEnabled;
            CopyFields(src, dst, typeof(MonoBehaviour), map, 0);
        }

        // Every field declared below stop, but readonly, [NonSerialized] and delegate ones (the copy keeps its own).
        private static void CopyFields(object src, object dst, Type stop, Dictionary<Object, Object> map, int depth)
        {
            // Private fields are copied even without SerializeField. A field of a type Unity
            // cannot serialize, such as a Dictionary, ends up holding the very same object as the
            // original's. Unity copies only serialized fields and leaves the others at their
            // initial values in the clone.
            for (Type t = src.GetType(); t != stop && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1));
        }

        // Object references into the copied hierarchy point at the copies; lists, arrays and [Serializable] classes are copied.
        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (depth < 8 && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System")
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, typeof(object), map, depth);
                return n;
            }
            return v;
        }

        // Finding -------------------------------------------------------------------------------------

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.GetComponents(type)) yield return c;
            }
        }

        internal static GameObject FindByPath(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i > 0 && t.parent != null && t.parent.gameObject.name == parts[i - 1]) { t = t.parent; i--; }
                if (i == 0 && (!rooted || t.parent == null)) return go;
            }
            return null;
        }
    }
}
