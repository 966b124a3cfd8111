// Stand-in for the Unity engine's host services: Time, Input, Screen (a 1080x1920 phone),
// Application, SystemInfo, Debug (stdout and stderr), Resources (what the player registered),
// Camera (orthographic), LayerMask and scene loading. The player sets the input for a frame and
// steps the engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float frameDelta = Engine.FrameTime;
        internal static bool inFixedStep;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = Engine.FrameTime;

        /// <summary>The fixed step inside FixedUpdate, else the frame's scaled time (0 while paused).</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta * timeScale; } }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameDelta = dt;
            time += dt * timeScale;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            time = 0;
            realtimeSinceStartup = 0;
            inFixedStep = false;
        }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

    public static class Input
    {
        private static bool down, up;
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>The finger goes down at a screen point for the next frame.</summary>
        public static void Press(Vector3 screen) { mousePosition = screen; down = true; }
        /// <summary>The finger lifts for the next frame.</summary>
        public static void Release() { up = true; }
        /// <summary>A key pressed for the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            down = false;
            up = false;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 480f; } }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        private static string dataPath;

        /// <summary>A folder that exists; BRICK_DATA or the player's --data points it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("BRICK_DATA");
                    dataPath = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BrickBreaker");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            Debug.Log("[Application] quit");
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url) { Debug.Log("[Application] open URL " + url); }
    }

    public static class SystemInfo
    {
        /// <summary>Stable on one machine: derived from the machine and user names.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string seed = Environment.MachineName + "/" + Environment.UserName;
                byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Debug
    {
        /// <summary>Exceptions thrown by the game's messages and coroutines, logged and counted.</summary>
        public static int exceptionCount { get; internal set; }

        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception e)
        {
            exceptionCount++;
            Console.Error.WriteLine(e);
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> entries = new Dictionary<string, Object>();

        /// <summary>What the engine would find under Resources/ at that path.</summary>
        public static void Register(string path, Object asset) { entries[path] = asset; }

        public static Object Load(string path)
        {
            Object found;
            return entries.TryGetValue(path, out found) ? found : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BallBouncingLayer", "BallBouncingLayer2" };

        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.LiveComponents<Camera>())
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        private float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * halfWidth, c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / halfWidth + 1f) * 0.5f * Screen.width, ((p.y - c.y) / orthographicSize + 1f) * 0.5f * Screen.height, p.z - c.z);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The scene is loaded at the end of the frame; the current one ends then.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.RequestScene(sceneName);
        }
    }
}
