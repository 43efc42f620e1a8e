// Stand-in for the Unity engine (UnityEngine, its SceneManagement and UI), not Unity: only what the code here calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        private static List<GameObject> scene = new List<GameObject>();

        // The scene start: the objects go live, then every script gets Awake, then Start.
        public static void StartScene(params GameObject[] objects)
        {
            scene.AddRange(objects);
            foreach (var message in new[] { "Awake", "Start" })
                foreach (var script in objects.SelectMany(o => o.components))
                    script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
        }

        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => scene.FirstOrDefault(o => o.tag == tag);

        /// <summary>
        /// Inactive objects are included and only each object's first match is returned; Unity
        /// skips inactive objects and returns every matching component.
        /// </summary>
        public static T[] FindObjectsOfType<T>() => scene.Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();

        /// <summary>
        /// The copy gets no Awake or Start here; Unity calls Awake on an active copy at once.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            var copies = new Dictionary<object, object> { [original] = copy };
            foreach (var component in original.components) copies[component] = component.MemberwiseClone();
            foreach (var component in original.components)
            {
                foreach (var field in component.GetType().GetFields())
                    if (field.GetValue(component) is object value && copies.TryGetValue(value, out var copied)) field.SetValue(copies[component], copied);
                copy.components.Add((Component)copies[component]);
            }
            scene.Add(copy);
            return copy;
        }

        /// <summary>
        /// Removal is immediate here; Unity destroys the object at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj) => scene.Remove(obj);
    }

    public class GameObject : Object
    {
        public string name;
        public string tag;
        public bool activeSelf = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name) => this.name = name;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component { }

    public class MonoBehaviour : Component { }

    public static class Application
    {
        // Under the user's config folder, as Unity does on Linux.
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "Program")).FullName;
        public static string version = typeof(Application).Assembly.GetName().Version.ToString();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class JsonUtility
    {
        private static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Console.WriteLine("Scene " + sceneBuildIndex + " loaded");
    }
}

namespace UnityEngine.UI { }
