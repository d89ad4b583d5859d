// Stand-in for the Unity engine's static services: Time (simulated), Screen (1080x1920), Application, Debug,
// Input (the phone's back key), LayerMask, scene loading, the device-only Android bridge (no device here:
// no apps are installed) and WWW (the wallpaper server is not here: online, a download succeeds and leaves
// the texture the blank placeholder the code made; offline, it fails).
using System;
using System.IO;
using UnityPlayer;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return Player.time; } }
        public static float deltaTime { get { return Player.FrameTime; } }
        public static float fixedTime { get { return Player.fixedTime; } }
        public static float realtimeSinceStartup { get { return Player.realTime; } }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Set by the typed commands offline/online.</summary>
        internal static bool online = true;

        public static int targetFrameRate { get; set; }

        public static NetworkReachability internetReachability
        {
            get { return online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("DOTBRAIN_DATA");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : dir;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            Player.leaveApp();
        }
        /// <summary>
        /// Unity ends the player on Quit; this stub only prints and raises a flag.
        /// </summary>
        public static void Quit() { Console.WriteLine("Application.Quit"); Player.quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum KeyCode { A = 97, D = 100, Escape = 27 }

    public static class Input
    {
        /// <summary>
        /// Always zero in this stub, where Unity reports the device's accelerometer. GetKey never
        /// reads as held, and GetKeyDown can only be true for Escape.
        /// </summary>
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Player.escapeDown; }
    }

    public static class LayerMask
    {
        /// <summary>The project's layer names (the tag manager of the project settings).</summary>
        internal static string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "HangWindow" };

        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : string.Empty; }
    }

    public class UnityException : Exception { }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            // This stub always answers true. Unity gives false when the screen point cannot be
            // projected onto the rectangle's plane.
            return true;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool allowSceneActivation { get; set; } = true;
        internal bool isDone { get; set; }
    }

    /// <summary>The request is over at once; it fails if the phone is offline when its error is read.
    /// Online, the picture is a blank placeholder: the texture stays as the code made it.</summary>
    public class WWW
    {
        public WWW(string url) { Console.WriteLine("WWW: " + url + " (blank placeholder picture when online)"); }
        public bool isDone { get { return true; } }
        public string error
        {
            get { return Application.internetReachability == NetworkReachability.NotReachable ? "no network" : null; }
        }
        public void LoadImageIntoTexture(Texture2D tex) { }
        public void Dispose() { }
    }

    /// <summary>No Android device: the package list is empty.</summary>
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args)
        {
            if (typeof(T) == typeof(int)) return (T)(object)0;
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
        }

        public T Get<T>(string fieldName) { return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T); }
        public T GetStatic<T>(string fieldName) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    /// <summary>A load happens at the end of the frame: every object not kept across scenes goes, and the start builds the scene.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { buildIndex = Player.sceneIndex(Player.activeScene) }; }
        public static void LoadScene(string sceneName) { Player.requestScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Player.requestScene(Player.sceneName(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation { sceneName = sceneName };
            Player.requestAsync(op);
            return op;
        }
    }
}
