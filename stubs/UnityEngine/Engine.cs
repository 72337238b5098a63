// Stand-in for the Unity engine: not Unity, only its scene loading, frame loop, clock, keys, random numbers and resources,
// with a few calls for the host (the example and the tests) that Unity's editor and player would make.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static List<Transform> s_roots = new List<Transform>();
        internal static List<GameObject> s_destroy = new List<GameObject>();
        private static (string name, Action build)[] s_scenes;
        private static string s_levelToLoad;
        private static HashSet<(CircleCollider2D, CircleCollider2D)> s_contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        public static string loadedLevelName { get; private set; }

        // at the end of the frame
        public static void LoadLevel(string name)
        {
            s_levelToLoad = name;
        }

        // host: forgets every object and key, seeds Random, takes the scenes in build order and builds the first
        public static void Reset(params (string name, Action build)[] scenes)
        {
            s_roots.Clear();
            s_destroy.Clear();
            s_contacts.Clear();
            s_levelToLoad = null;
            s_scenes = scenes;
            Time.time = 0;
            Input.s_held.Clear();
            Random.s_random = new System.Random(1);
            loadedLevelName = scenes[0].name;
            scenes[0].build();
        }

        // host: one frame with these keys held
        public static void Frame(params KeyCode[] keys)
        {
            Input.s_before = Input.s_held;
            Input.s_held = new HashSet<KeyCode>(keys);
            MonoBehaviour[] scripts = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.m_started)
                {
                    script.m_started = true;
                    script.Send("Start");
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                script.Send("Update");
            }
            Collide();
            foreach (GameObject go in s_destroy)
            {
                Remove(go);
            }
            s_destroy.Clear();
            if (s_levelToLoad != null)
            {
                Load(Array.FindIndex(s_scenes, s => s.name == s_levelToLoad));
            }
            Time.time += Time.deltaTime;
        }

        // destroys every root not kept, builds the scene, then tells every script
        private static void Load(int buildIndex)
        {
            s_levelToLoad = null;
            foreach (Transform root in s_roots.ToArray())
            {
                if (!root.gameObject.m_keep) Remove(root.gameObject);
            }
            s_contacts.Clear();
            loadedLevelName = s_scenes[buildIndex].name;
            s_scenes[buildIndex].build();
            foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
            {
                script.Send("OnLevelWasLoaded", buildIndex);
            }
        }

        private static void Remove(GameObject go)
        {
            go.transform.Siblings().Remove(go.transform);
            foreach (Component c in go.GetComponentsInHierarchy<Component>())
            {
                c.m_destroyed = true;
                c.gameObject.m_destroyed = true;
            }
        }

        // OnCollisionEnter2D on both objects when two enabled circles begin to overlap in x and y
        private static void Collide()
        {
            List<CircleCollider2D> circles = new List<CircleCollider2D>(Object.FindObjectsOfType<CircleCollider2D>()).FindAll(c => c.enabled);
            HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < circles.Count; i++)
            {
                for (int j = i + 1; j < circles.Count; j++)
                {
                    // through Vector2, which leaves z out
                    if (Vector3.Distance((Vector2)circles[i].transform.position, (Vector2)circles[j].transform.position) < circles[i].radius + circles[j].radius)
                    {
                        contacts.Add((circles[i], circles[j]));
                        if (!s_contacts.Contains((circles[i], circles[j])))
                        {
                            Touch(circles[i], circles[j]);
                            Touch(circles[j], circles[i]);
                        }
                    }
                }
            }
            s_contacts = contacts;
        }

        private static void Touch(Component self, Component other)
        {
            foreach (Component c in self.gameObject.m_components)
            {
                if (c is MonoBehaviour) ((MonoBehaviour)c).Send("OnCollisionEnter2D", new Collision2D(other.gameObject));
            }
        }
    }

    // fixed frames of 1/60 s
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get { return 1f / 60f; } }
    }

    public enum KeyCode { W, A, S, D, E, Q, Space, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_before = new HashSet<KeyCode>();

        // held this frame
        public static bool GetKey(KeyCode key)
        {
            return s_held.Contains(key);
        }

        // held this frame and not the one before
        public static bool GetKeyDown(KeyCode key)
        {
            return s_held.Contains(key) && !s_before.Contains(key);
        }
    }

    public static class Random
    {
        internal static System.Random s_random = new System.Random(1);

        // both ends in
        public static float Range(float min, float max)
        {
            return min + s_random.Next(1 << 24) / (float)((1 << 24) - 1) * (max - min);
        }

        // max left out
        public static int Range(int min, int max)
        {
            return s_random.Next(min, max);
        }
    }

    public static class Resources
    {
        private static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

        // Resources/<path>.txt beside the program, else a registered prefab, else null
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (File.Exists(file)) return new TextAsset(File.ReadAllText(file));
            GameObject prefab;
            s_prefabs.TryGetValue(path, out prefab);
            return prefab;
        }

        // host: a prefab, built outside the scene
        public static void AddPrefab(string path, Func<GameObject> build)
        {
            GameObject.s_outside = true;
            s_prefabs[path] = build();
            GameObject.s_outside = false;
        }
    }
}
