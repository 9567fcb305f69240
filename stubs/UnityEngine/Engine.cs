// Stand-in for the Unity engine (UnityEngine): the host API that runs frames, lifecycles, coroutines and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Host API of this stand-in (not part of Unity): the host builds assets, steps frames and resets.
    public static class Engine
    {
        // GameObjects created while this is true are prefab assets: no lifecycle, not found by FindObjectsOfType.
        public static bool BuildingAssets;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> Routines = new List<Coroutine>();
        private static readonly Dictionary<Type, MethodInfo[]> Methods = new Dictionary<Type, MethodInfo[]>();
        /// <summary>
        /// Only these five messages are ever sent; OnEnable, OnDisable, FixedUpdate and Unity's
        /// other messages are never called.
        /// </summary>
        private static readonly string[] Names = { "Awake", "Start", "Update", "LateUpdate", "OnDestroy" };
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // One frame: root canvases take the screen's size, then Start (once), Update, coroutines, LateUpdate,
        // then particle systems.
        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var canvas in Live<Canvas>())
            {
                var above = canvas.transform.parent;
                while (above != null && above.GetComponent<Canvas>() == null)
                {
                    above = above.parent;
                }
                if (above == null && canvas.transform is RectTransform rect)
                {
                    rect.sizeDelta = new Vector2(Screen.width, Screen.height);
                }
            }
            foreach (var m in Live<MonoBehaviour>().Where(m => !m.started))
            {
                if (Runs(m))
                {
                    m.started = true;
                    Call(m, 1);
                }
            }
            foreach (var m in Live<MonoBehaviour>())
            {
                if (m.started && Runs(m))
                {
                    Call(m, 2);
                }
            }
            foreach (var c in Routines.ToArray())
            {
                Resume(c);
            }
            foreach (var m in Live<MonoBehaviour>())
            {
                if (m.started && Runs(m))
                {
                    Call(m, 3);
                }
            }
            foreach (var ps in Live<ParticleSystem>())
            {
                ps.Simulate(deltaTime);
            }
        }

        // Destroys every object and restores time, screen, input, application and resource defaults.
        public static void Reset()
        {
            foreach (var g in Objects.Where(g => g.tr.p == null).ToArray())
            {
                Destroy(g);
            }
            foreach (var g in Objects)
            {
                g.dead = true;
                g.comps.ForEach(c => c.dead = true);
            }
            Objects.Clear();
            Routines.Clear();
            BuildingAssets = false;
            Time.frameCount = 0;
            Time.deltaTime = 0f;
            Time.time = 0f;
            Screen.Reset();
            Input.mousePosition = Vector3.zero;
            Application.Reset();
            PlayerPrefs.Drop();
            Resources.Loaded.Clear();
        }

        private static List<T> Live<T>()
        {
            return Objects.Where(g => !g.asset && g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().ToList();
        }

        private static bool Runs(MonoBehaviour m)
        {
            return !m.dead && m.awoken && m.enabled && m.go.activeInHierarchy;
        }

        private static void Call(MonoBehaviour m, int index)
        {
            var type = m.GetType();
            if (!Methods.TryGetValue(type, out var methods))
            {
                Methods[type] = methods = Names.Select(n => Find(type, n)).ToArray();
            }
            if (methods[index] != null)
            {
                try
                {
                    methods[index].Invoke(m, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            for (; type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(name, All, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        internal static void Awake(MonoBehaviour m)
        {
            m.awoken = true;
            Call(m, 0);
        }

        // Awakes the components of g and its active children once g is active in the scene.
        internal static void Activate(GameObject g)
        {
            if (g.asset || !g.activeInHierarchy)
            {
                return;
            }
            foreach (var m in g.comps.OfType<MonoBehaviour>().ToList())
            {
                if (!m.awoken && !m.dead && g.activeInHierarchy)
                {
                    Awake(m);
                }
            }
            foreach (var kid in g.tr.kids.ToList())
            {
                Activate(kid.go);
            }
        }

        internal static void Destroy(Object obj)
        {
            // Destroying a Transform silently does nothing here, whereas Unity logs an error.
            if (!obj || obj is Transform)
            {
                return;
            }
            if (obj is GameObject g)
            {
                Kill(g);
                g.tr.p?.kids.Remove(g.tr);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour m && m.awoken)
                {
                    Call(m, 4);
                }
                c.dead = true;
                c.go.comps.Remove(c);
            }
            else
            {
                obj.dead = true;
            }
        }

        private static void Kill(GameObject g)
        {
            if (g.dead)
            {
                return;
            }
            foreach (var m in g.comps.OfType<MonoBehaviour>().ToList())
            {
                if (m.awoken)
                {
                    Call(m, 4);
                }
            }
            foreach (var kid in g.tr.kids.ToList())
            {
                Kill(kid.go);
            }
            g.dead = true;
            g.comps.ForEach(c => c.dead = true);
            Objects.Remove(g);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Routines.Add(c);
            Advance(c);
            return c;
        }

        private static void Resume(Coroutine c)
        {
            if (c.done || c.owner.dead || !c.owner.go.activeInHierarchy)
            {
                c.done = true;
                Routines.Remove(c);
            }
            else if (Time.frameCount > c.frame && !(c.wait is AsyncOperation a && !a.isDone) && !(c.wait is Coroutine w && !w.done))
            {
                Advance(c);
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested until it ends.
        private static void Advance(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0)
                {
                    var e = c.stack.Peek();
                    if (!e.MoveNext())
                    {
                        c.stack.Pop();
                    }
                    else if (e.Current is IEnumerator inner)
                    {
                        c.stack.Push(inner);
                    }
                    else
                    {
                        c.wait = e.Current;
                        c.frame = Time.frameCount;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            c.done = true;
            Routines.Remove(c);
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            var source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = CloneTree(source, parent, map);
            root.name += "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (position != null)
            {
                root.tr.position = position.Value;
                root.tr.rotation = rotation;
            }
            Activate(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name, source.tr.GetType()) { active = source.active };
            map[source] = g;
            map[source.tr] = g.tr;
            if (parent != null)
            {
                g.tr.p = parent;
                parent.kids.Add(g.tr);
            }
            foreach (var c in source.comps.Where(c => c != source.tr))
            {
                map[c] = g.Attach(c.GetType());
            }
            foreach (var kid in source.tr.kids)
            {
                CloneTree(kid.go, g.tr, map);
            }
            return g;
        }

        // Stand-in types copy every field but [NonSerialized]; other types follow Unity's serialization rules.
        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != typeof(object); type = type.BaseType)
            {
                var stub = type.Namespace != null && (type.Namespace.StartsWith("UnityEngine") || type.Namespace == "TMPro");
                foreach (var f in type.GetFields(All))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || !stub && (f.IsInitOnly
                        || !f.IsPublic && !f.IsDefined(typeof(SerializeField)) || !Serializable(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
        }

        // Objects inside the cloned hierarchy map to their clones; serializable classes and collections are copied.
        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var clone) ? clone : o;
            }
            var type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (!Serializable(type))
            {
                return value;
            }
            var result = type.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, result, map);
            return result;
        }
    }
}
