// Stand-in for the Unity engine's player loop and scene (the host's part): not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host: keeps the scene, steps frames (Update, coroutines, LateUpdate, tweens, physics, OnGUI, destroys),
    /// copies prefabs and lets a driver click, press and look.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long, so Time.deltaTime is fixed, unlike Unity, where it
        /// follows the real frame rate.
        /// </summary>
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<GameObject> s_Loaded;
        private static string s_Click;
        private static List<string> s_GuiButtons = new List<string>();
        private static List<string> s_GuiDrawing;

        /// <summary>Raised once a frame after every Update and LateUpdate.</summary>
        public static event Action Ticked;
        /// <summary>Raised by Reset, for stand-ins to clear their static state.</summary>
        public static event Action Resetting;

        internal static bool Loading => s_Loaded != null;

        /// <summary>The GUILayout buttons that the last OnGUI pass offered.</summary>
        public static IReadOnlyList<string> GuiButtons => s_GuiButtons;

        /// <summary>A GameObject outside the scene, as a prefab asset: nothing on it runs.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false);

        /// <summary>
        /// Builds scene objects as a scene file holds them: their fields are set before any Awake, which then runs
        /// for all of them in order of creation, as when a scene loads.
        /// </summary>
        public static void Load(Action build)
        {
            s_Loaded = new List<GameObject>();
            try
            {
                build();
            }
            finally
            {
                var loaded = s_Loaded;
                s_Loaded = null;
                foreach (var go in loaded.Where(g => g.inScene && g.activeInHierarchy))
                {
                    foreach (var c in go.Components.ToList())
                    {
                        Wake(c);
                    }
                }
            }
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            foreach (var b in Behaviours())
            {
                if (!b.started && Live(b))
                {
                    b.started = true;
                    var r = Call(b, "Start");
                    if (r is IEnumerator routine)
                    {
                        StartCoroutine((MonoBehaviour)b, routine);
                    }
                }
            }
            foreach (var b in Behaviours())
            {
                if (b.started && Live(b))
                {
                    Call(b, "Update");
                }
            }
            RunCoroutines();
            foreach (var b in Behaviours())
            {
                if (b.started && Live(b))
                {
                    Call(b, "LateUpdate");
                }
            }
            Ticked?.Invoke();
            // Physics steps once here, after LateUpdate; Unity runs FixedUpdate and its physics
            // step before Update, zero or more times a frame depending on elapsed time.
            Physics.Step();
            s_GuiDrawing = new List<string>();
            // OnGUI runs once a frame here; Unity calls it once per GUI event, so at least for
            // layout and for repaint each frame.
            foreach (var b in Behaviours())
            {
                if (b.started && Live(b))
                {
                    Call(b, "OnGUI");
                }
            }
            s_GuiButtons = s_GuiDrawing;
            s_GuiDrawing = null;
            s_Click = null;
            foreach (var d in s_Destroys.Where(d => d.time <= Time.time + 1e-4f).ToList())
            {
                s_Destroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>Destroys the whole scene (OnDisable, OnDestroy and despawns run) and starts time again.</summary>
        public static void Reset()
        {
            foreach (var go in SceneObjects.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            SceneObjects.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_Click = null;
            s_GuiButtons = new List<string>();
            Time.time = 0;
            Time.frameCount = 0;
            Resetting?.Invoke();
        }

        /// <summary>Clicks a UI Button by its GameObject's name, else the OnGUI button of that label next frame.</summary>
        public static void Click(string name)
        {
            var button = Object.FindObjectsByType<UI.Button>(FindObjectsSortMode.None).FirstOrDefault(b => b.name == name);
            if (button != null)
            {
                button.onClick.Invoke();
                return;
            }
            s_Click = name;
        }

        internal static bool GuiButton(string label)
        {
            s_GuiDrawing?.Add(label);
            return s_Click == label;
        }

        /// <summary>The screen's stand-in: each active root object with its tag and position, each shown text, and the GUI buttons.</summary>
        public static void Look()
        {
            foreach (var go in SceneObjects.Where(g => g.transform.parent == null && g.activeSelf))
            {
                Console.WriteLine($"  {go.name} [{go.tag}] at {go.transform.position}");
            }
            foreach (var text in SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<TMPro.TMP_Text>())
            {
                Console.WriteLine($"  text {text.name}: {text.text.TrimEnd().Replace("\n", " / ")}");
            }
            if (s_GuiButtons.Count > 0)
            {
                Console.WriteLine("  buttons: " + string.Join(", ", s_GuiButtons));
            }
        }

        private static List<Behaviour> Behaviours() =>
            SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<Behaviour>().ToList();

        private static bool Live(Behaviour b) => b.awoken && !b.destroyed && b.enabled && b.gameObject.inScene && b.gameObject.activeInHierarchy;

        internal static object Call(Component c, string method, params object[] args)
        {
            var key = (c.GetType(), method);
            if (!s_Methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                }
                s_Methods[key] = m;
            }
            try
            {
                return m?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message to every MonoBehaviour on the object, as the physics messages go.</summary>
        internal static void Send(GameObject go, string method, object arg)
        {
            foreach (var b in go.Components.OfType<MonoBehaviour>().ToList())
            {
                // Disabled behaviours are skipped here, unlike Unity, which also sends collision
                // and trigger messages to disabled MonoBehaviours.
                if (Live(b))
                {
                    Call(b, method, arg);
                }
            }
        }

        internal static void AddToScene(GameObject go)
        {
            go.inScene = true;
            SceneObjects.Add(go);
            s_Loaded?.Add(go);
        }

        internal static void Wake(Component c)
        {
            if (c.awoken || c.destroyed || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            c.awoken = true;
            Call(c, "Awake");
            if (c is Behaviour b && b.enabled && !b.destroyed)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void EnableChanged(Behaviour b)
        {
            if (b.enabled && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
            else if (!b.enabled && b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!go.activeSelf && active)
            {
                return;
            }
            foreach (var c in go.Components.ToList())
            {
                if (active)
                {
                    if (!c.awoken)
                    {
                        Wake(c);
                    }
                    else if (c is Behaviour b && b.enabled)
                    {
                        EnableChanged(b);
                    }
                }
                else if (c is Behaviour b && b.enabledCalled)
                {
                    b.enabledCalled = false;
                    Call(b, "OnDisable");
                }
                if (!active && c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, null);
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    ActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void MoveSubtree(GameObject go, bool intoScene)
        {
            var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (var g in tree)
            {
                if (intoScene)
                {
                    AddToScene(g);
                }
                else
                {
                    g.inScene = false;
                    SceneObjects.Remove(g);
                }
            }
            if (intoScene && !Loading)
            {
                foreach (var c in tree.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).ToList())
                {
                    Wake(c);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null)
            {
                return;
            }
            s_Destroys.Add((obj, Time.time + t));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var c in go.Components.ToList())
                {
                    DestroyComponent(c);
                }
                var t = go.transform;
                t.m_Parent?.children.Remove(t);
                t.m_Parent = null;
                go.destroyed = true;
                SceneObjects.Remove(go);
                go.inScene = false;
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.Components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is Behaviour b && b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable");
            }
            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, null);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                co.done = true;
                return co;
            }
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine which)
        {
            foreach (var co in s_Coroutines.Where(c => c.owner == owner && (which == null || c == which)).ToList())
            {
                co.done = true;
                s_Coroutines.Remove(co);
            }
        }

        private static void RunCoroutines()
        {
            foreach (var co in s_Coroutines.ToList())
            {
                if (co.done || Time.time < co.waitUntil - 1e-4f || Time.frameCount < co.waitFrame || (co.waitFor != null && !co.waitFor.done))
                {
                    continue;
                }
                Advance(co);
            }
        }

        private static void Advance(Coroutine co)
        {
            co.waitFor = null;
            co.waitUntil = 0;
            co.waitFrame = Time.frameCount + 1;
            while (!co.done)
            {
                if (co.owner.destroyed)
                {
                    co.done = true;
                    break;
                }
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.stack.Clear();
                }
                if (!more)
                {
                    if (co.stack.Count > 0)
                    {
                        co.stack.Pop();
                    }
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        co.waitUntil = Time.time + w.seconds;
                        return;
                    case Coroutine other:
                        co.waitFor = other;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    // Any other yielded value, such as WaitForEndOfFrame or WaitForFixedUpdate,
                    // resumes on the next frame's coroutine pass, unlike Unity, which times each
                    // of those by its own rule.
                    default:
                        return;
                }
            }
            s_Coroutines.Remove(co);
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
            if (source == null)
            {
                throw new ArgumentException("Instantiate needs a GameObject or a Component: " + original);
            }
            var map = new Dictionary<object, object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            var t = copy.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            bool intoScene = parent == null || parent.gameObject.inScene;
            if (intoScene)
            {
                MoveSubtree(copy, true);
            }
            return original is Component c ? (T)map[c] : (T)(Object)copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
            if (!source.activeSelf)
            {
                go.SetActive(false);
            }
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.Components.Skip(1))
            {
                map[c] = go.AddComponentInternal(c.GetType());
            }
            foreach (var child in source.transform.children)
            {
                var copy = CopyTree(child.gameObject, map);
                copy.transform.m_Parent = go.transform;
                go.transform.children.Add(copy.transform);
            }
            return go;
        }

        /// <summary>
        /// Copies what a scene file would hold: the game's public and [SerializeField] fields, and the stand-ins'
        /// plain fields; references into the copied hierarchy point at their copies, arrays and lists are new.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                bool stub = type.Assembly == typeof(Engine).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || (!stub && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
                    {
                        continue;
                    }
                    if (TryCopyValue(f.GetValue(from), f.FieldType, map, out var value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        private static bool TryCopyValue(object value, Type type, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            if (value == null || type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && !type.IsGenericType))
            {
                return true;
            }
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            if (value is Array array)
            {
                var elementType = type.GetElementType();
                var result = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    TryCopyValue(array.GetValue(i), elementType, map, out var e);
                    result.SetValue(e, i);
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    TryCopyValue(item, elementType, map, out var e);
                    list.Add(e);
                }
                copy = list;
                return true;
            }
            if (type.IsSerializable && !type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                copy = Activator.CreateInstance(type);
                CopyFields(value, copy, map);
                return true;
            }
            return false;
        }
    }
}
