// A stand-in for the Unity engine, not the engine: objects, components and the messages the engine
// sends to scripts, driven tick by tick by the host part (Engine.Tick). No physics, renderer or audio.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class GameObject
    {
        // The objects of the loaded scene.
        internal static readonly List<GameObject> scene = new List<GameObject>();

        public string name;
        public string tag = "Untagged";
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>())
            {
                if (!components.Any(required.type.IsInstanceOfType))
                {
                    AddComponent(required.type);
                }
            }
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that no object carries gives an empty array in this stub for any name, unlike
        /// Unity, which throws for a tag not defined in its tag manager.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(o => o.activeSelf && o.tag == tag).ToArray();

        // Calls the method of that name on every script of an active object, as the engine's messages do.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray())
            {
                Call(script, methodName, value);
            }
        }

        internal void Call(MonoBehaviour script, string methodName, object value = null)
        {
            MethodInfo method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (activeSelf && method != null)
            {
                object[] arguments = method.GetParameters().Length == 0 ? null : new[] { value };
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // There is no hierarchy here: every transform is a root, so local rotation is the rotation.
        public Quaternion localRotation
        {
            get => rotation;
            set => rotation = value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Rotate(Vector3 eulers)
        {
            rotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }
    }

    // The host part's handle on the engine loop: one call is one fixed step.
    public static class Engine
    {
        public static void Tick()
        {
            GameObject[] objects = GameObject.scene.ToArray();
            foreach (GameObject o in objects)
            {
                foreach (MonoBehaviour script in o.components.OfType<MonoBehaviour>().Where(s => !s.started && o.activeSelf).ToArray())
                {
                    script.started = true;
                    o.Call(script, "Start");
                }
            }
            // This stub calls FixedUpdate exactly once per tick before Update and LateUpdate.
            // Unity calls FixedUpdate zero or more times a frame, depending on elapsed time.
            foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
            {
                foreach (GameObject o in objects)
                {
                    o.SendMessage(message);
                }
            }
            foreach (GameObject o in objects.Where(o => o.GetComponent<Camera>() != null))
            {
                o.SendMessage("OnPreCull");
            }
            Time.time += Time.deltaTime;
            Input.EndTick();
            SceneManagement.SceneManager.EndTick();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string next;

        /// <summary>
        /// This stub uses a scene name, unlike Unity, whose SceneManager gives a Scene struct
        /// through GetActiveScene.
        /// </summary>
        public static string activeScene { get; private set; }

        // The build settings: the host part registers each scene by name with what builds it.
        public static void Register(string sceneName, Action build)
        {
            scenes[sceneName] = build;
        }

        public static void LoadScene(string sceneName)
        {
            if (scenes.ContainsKey(sceneName))
            {
                next = sceneName;
            }
            else
            {
                Console.WriteLine($"[error] Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            }
        }

        internal static void EndTick()
        {
            if (next == null)
            {
                return;
            }
            GameObject.scene.Clear();
            activeScene = next;
            next = null;
            scenes[activeScene]();
            Console.WriteLine($"[scene] {activeScene} loaded");
        }
    }
}
