// Engine stand-in: the host part. The engine itself creates the scene's objects and sends their
// messages every frame; here the example program and the tests do that through these calls, which are
// not engine API: step a frame, feed input, register objects under a Resources path, reset everything.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Component> s_components = new List<Component>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        private static readonly Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();
        private static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        private static long s_order;

        /// <summary>Exceptions thrown by scripts; the engine logs them and goes on with the frame.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Addresses passed to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>Scenes asked for through Application.LoadLevel.</summary>
        public static readonly List<string> LoadedLevels = new List<string>();
        /// <summary>Textures drawn through GUI.DrawTexture, with their rectangles.</summary>
        public static readonly List<KeyValuePair<Rect, Texture>> GuiDraws = new List<KeyValuePair<Rect, Texture>>();

        /// <summary>Folder that Resources.Load reads text assets from.</summary>
        public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>File that PlayerPrefs keeps its values in.</summary>
        public static string PrefsPath
        {
            get { return PlayerPrefs.s_path; }
            set { PlayerPrefs.s_path = value; PlayerPrefs.s_values = null; }
        }

        public static int SystemMemorySize = 1024;

        // Frames --------------------------------------------------------------------------------

        /// <summary>Runs one frame of the given length: Start, FixedUpdate, Update, LateUpdate, rendering, OnGUI, then pending destroys.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            Component[] frame = s_components.ToArray();
            foreach (Component c in frame)
            {
                if (Runs(c) && !c.m_started)
                {
                    c.m_started = true;
                    Send(c, "Start", null);
                }
            }
            // FixedUpdate goes out exactly once in any frame with a nonzero length, whatever that
            // length is, unlike Unity, which runs it zero or more times a frame on its own fixed
            // time step.
            if (Time.deltaTime > 0f) Broadcast(frame, "FixedUpdate");
            Broadcast(frame, "Update");
            Broadcast(frame, "LateUpdate");
            foreach (Component c in frame)
            {
                Camera cam = c as Camera;
                if (cam == null || cam.m_destroyed || !cam.enabled || !cam.gameObject.activeInHierarchy) continue;
                Broadcast(cam.gameObject.m_components.ToArray(), "OnPreRender");
                Broadcast(cam.gameObject.m_components.ToArray(), "OnPostRender");
            }
            // OnGUI is sent once per frame here, unlike Unity, which calls it once for each GUI
            // event, so at least a layout and a repaint pass in every frame.
            Broadcast(frame, "OnGUI");
            FlushDestroyed();
            Input.EndFrame();
            s_components.RemoveAll(c => c.m_destroyed);
            s_objects.RemoveAll(go => go.m_destroyed);
        }

        /// <summary>Steps frames of the given length until at least the given time has passed.</summary>
        public static void Advance(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-6f; t += deltaTime) Step(deltaTime);
        }

        /// <summary>Steps frames until the condition holds; false if it did not within maxSeconds.</summary>
        public static bool StepUntil(Func<bool> condition, float maxSeconds = 30f, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t <= maxSeconds; t += deltaTime)
            {
                if (condition()) return true;
                Step(deltaTime);
            }
            return condition();
        }

        private static bool Runs(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            return mb != null && !mb.m_destroyed && mb.m_awakened && mb.m_enabled && mb.gameObject.activeInHierarchy;
        }

        private static void Broadcast(Component[] components, string message)
        {
            foreach (Component c in components)
            {
                if (Runs(c) && c.m_started) Send(c, message, null);
            }
        }

        // Input ---------------------------------------------------------------------------------

        /// <summary>The key counts as pressed down during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.s_pending.Add(key); }

        public static void SetMouse(bool held, Vector2 position)
        {
            Input.s_mouseHeld = held;
            Input.s_mousePosition = position;
        }

        public static void SetTouches(params Vector2[] positions)
        {
            Input.s_touches = new Touch[positions.Length];
            for (int i = 0; i < positions.Length; i++) Input.s_touches[i] = new Touch { position = positions[i], fingerId = i };
        }

        /// <summary>A tap on a button: OnClick goes to the object unless it is inactive or its collider is off.</summary>
        public static bool Click(GameObject button)
        {
            Collider collider = button.GetComponent<Collider>();
            if (!button.activeInHierarchy || (collider != null && !collider.enabled)) return false;
            button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            return true;
        }

        /// <summary>The application going to the background (true) or coming back (false).</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Component c in LiveComponents())
            {
                if (c is MonoBehaviour && c.m_awakened) Send(c, "OnApplicationPause", paused);
            }
        }

        public static void ApplicationQuit()
        {
            foreach (Component c in LiveComponents())
            {
                if (c is MonoBehaviour && c.m_awakened) Send(c, "OnApplicationQuit", null);
            }
        }

        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.s_width = width;
            Screen.s_height = height;
            Screen.s_dpi = dpi;
        }

        public static void Seed(int seed) { Random.s_random = new System.Random(seed); }

        // Content -------------------------------------------------------------------------------

        /// <summary>A new root object that is content, not part of the scene: it gets no messages until instantiated.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_asset = true;
            return go;
        }

        /// <summary>Makes Resources.Load(path) return the object; a game object becomes content.</summary>
        public static void RegisterResource(string path, Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null && !go.m_asset)
            {
                go.m_asset = true;
                RefreshTree(go);
            }
            s_resources[path] = obj;
        }

        internal static Object FindResource(string path)
        {
            Object obj;
            return s_resources.TryGetValue(path, out obj) && obj ? obj : null;
        }

        /// <summary>Destroys every object and clears time, input, content and the recorded calls.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null) DestroyGameObject(go);
            }
            s_objects.Clear();
            s_components.Clear();
            s_destroyQueue.Clear();
            s_resources.Clear();
            Exceptions.Clear();
            OpenedUrls.Clear();
            LoadedLevels.Clear();
            GuiDraws.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            RenderSettings.Reset();
            Shader.s_globals.Clear();
            Application.targetFrameRate = -1;
            PlayerPrefs.s_values = null;
            Seed(0);
        }

        // Objects -------------------------------------------------------------------------------

        internal static void Register(GameObject go) { s_objects.Add(go); }

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            FillSerializedDefaults(c, type, typeof(Component));
            c.m_gameObject = go;
            c.m_order = ++s_order;
            go.m_components.Add(c);
            s_components.Add(c);
            return c;
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            foreach (Component c in s_components.ToArray())
            {
                if (!c.m_destroyed && c.m_gameObject.activeInHierarchy) yield return c;
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> result = new List<GameObject>();
            AddSubtree(root, result);
            return result;
        }

        private static void AddSubtree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.m_children.ToArray()) AddSubtree(child.gameObject, result);
        }

        /// <summary>Sends Awake, OnEnable and OnDisable as the component's object and enabled state require.</summary>
        internal static void RefreshComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_destroyed) return;
            GameObject go = mb.gameObject;
            if (!go.activeInHierarchy)
            {
                if (mb.m_enableSent)
                {
                    mb.m_enableSent = false;
                    Send(mb, "OnDisable", null);
                }
                return;
            }
            if (!mb.m_awakened)
            {
                mb.m_awakened = true;
                Send(mb, "Awake", null);
                if (mb.m_destroyed || !go.activeInHierarchy) return;
            }
            if (mb.m_enabled && !mb.m_enableSent)
            {
                mb.m_enableSent = true;
                Send(mb, "OnEnable", null);
            }
            else if (!mb.m_enabled && mb.m_enableSent)
            {
                mb.m_enableSent = false;
                Send(mb, "OnDisable", null);
            }
        }

        internal static void RefreshTree(GameObject root)
        {
            List<GameObject> tree = Subtree(root);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.m_components.ToArray()) AutoPlay(c as Animation);
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.m_components.ToArray()) RefreshComponent(c);
            }
        }

        /// <summary>An animation with playAutomatically starts its default clip the first time it is active, before the scripts awake.</summary>
        private static void AutoPlay(Animation animation)
        {
            if (animation == null || animation.m_autoPlayed || !animation.enabled || !animation.gameObject.activeInHierarchy) return;
            animation.m_autoPlayed = true;
            if (animation.playAutomatically && animation.clip != null) animation.Play();
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj && !s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        private static void FlushDestroyed()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject) DestroyGameObject((GameObject)obj);
            else if (obj is Transform) DestroyGameObject(((Transform)obj).gameObject);
            else if (obj is Component) DestroyComponent((Component)obj);
            else obj.m_destroyed = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            List<GameObject> tree = Subtree(root);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c.m_enableSent)
                    {
                        c.m_enableSent = false;
                        Send(c, "OnDisable", null);
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c.m_awakened && c is MonoBehaviour) Send(c, "OnDestroy", null);
                    c.m_destroyed = true;
                }
                go.m_destroyed = true;
            }
            Transform parent = root.transform.m_parent;
            if (parent != null) parent.m_children.Remove(root.transform);
            root.transform.m_parent = null;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_enableSent)
            {
                c.m_enableSent = false;
                Send(c, "OnDisable", null);
            }
            if (c.m_awakened && c is MonoBehaviour) Send(c, "OnDestroy", null);
            c.m_destroyed = true;
            c.gameObject.m_components.Remove(c);
        }

        // Messages ------------------------------------------------------------------------------

        /// <summary>Calls the named method, private or public, the most derived one; true when the script has it.</summary>
        internal static bool Send(Component c, string message, object arg)
        {
            MethodInfo method = FindMessage(c.GetType(), message, arg);
            if (method == null) return false;
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Exceptions.Add(e.InnerException);
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        private static MethodInfo FindMessage(Type type, string message, object arg)
        {
            string key = type.FullName + ":" + message + ":" + (arg == null ? "" : arg.GetType().FullName);
            MethodInfo found;
            if (s_messages.TryGetValue(key, out found)) return found;
            MethodInfo withoutArg = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null && withoutArg == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != message || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) withoutArg = m;
                    else if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) found = m;
                }
            }
            if (found == null || (arg == null && withoutArg != null)) found = withoutArg;
            s_messages[key] = found;
            return found;
        }

        internal static Type FindType(string name)
        {
            Type type;
            if (s_types.TryGetValue(name, out type)) return type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type t in assembly.GetTypes())
                {
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t)) type = t;
                }
                if (type != null) break;
            }
            s_types[name] = type;
            return type;
        }

        // Instantiate ---------------------------------------------------------------------------

        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            if (source == null) return original.ShallowCopy();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform.m_localPosition = source.transform.position;
            root.transform.m_localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), typeof(Component), map);
            }
            RefreshTree(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.m_activeSelf = source.m_activeSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            Transform from = source.transform, to = copy.transform;
            to.m_localPosition = from.m_localPosition;
            to.m_localRotation = from.m_localRotation;
            to.m_localScale = from.m_localScale;
            if (parent != null)
            {
                to.m_parent = parent;
                parent.m_children.Add(to);
            }
            foreach (Component c in source.m_components)
            {
                if (!(c is Transform) && !c.m_destroyed) map[c] = Attach(copy, c.GetType());
            }
            foreach (Transform child in from.m_children.ToArray()) CloneTree(child.gameObject, to, map);
            return copy;
        }

        /// <summary>Copies what the engine serializes: public fields and [SerializeField] ones.</summary>
        private static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(type, stop))
            {
                object value;
                if (TryCopy(field.GetValue(from), map, out value)) field.SetValue(to, value);
            }
        }

        private static List<FieldInfo> SerializedFields(Type type, Type stop)
        {
            List<FieldInfo> fields;
            if (s_fields.TryGetValue(type, out fields)) return fields;
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) fields.Add(f);
                }
            }
            s_fields[type] = fields;
            return fields;
        }

        /// <summary>As the engine's serializer does, no serialized string, array, list or serializable class is left null.</summary>
        private static void FillSerializedDefaults(object target, Type type, Type stop)
        {
            foreach (FieldInfo field in SerializedFields(type, stop))
            {
                if (field.GetValue(target) != null) continue;
                Type t = field.FieldType;
                if (t == typeof(string)) field.SetValue(target, string.Empty);
                else if (t.IsArray) field.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || IsSerializableClass(t))
                {
                    object value = Activator.CreateInstance(t, true);
                    if (!t.IsGenericType) FillSerializedDefaults(value, t, typeof(object));
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>A class of the game's own marked [Serializable], which the engine serializes field by field.</summary>
        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !t.FullName.StartsWith("System.") && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool TryCopy(object value, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            if (value == null || value is string) return true;
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                if (map.TryGetValue(obj, out mapped)) result = mapped;
                return true;
            }
            Type type = value.GetType();
            if (type.IsValueType) return true;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryCopy(array.GetValue(i), map, out item)) copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (object item in (System.Collections.IList)value)
                {
                    object copied;
                    list.Add(TryCopy(item, map, out copied) ? copied : null);
                }
                result = list;
                return true;
            }
            if (IsSerializableClass(type))
            {
                result = Activator.CreateInstance(type, true);
                CopyFields(value, result, type, typeof(object), map);
                return true;
            }
            return false;
        }
    }
}
