// Stand-in for the Unity engine: UnityEngine.SceneManagement and UnityEngine.Networking (local files only).
using System;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Taken at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Reads the local file that the path names, at once.
    /// </summary>
    public class UnityWebRequest
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private string url;
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri };
        }

        /// <summary>
        /// Unlike Unity, which returns an operation that completes later, this returns nothing and
        /// finishes inside the call. The uri goes straight to File.ReadAllBytes as a path, and any
        /// exception becomes ConnectionError.
        /// </summary>
        public void SendWebRequest()
        {
            try
            {
                downloadHandler.data = File.ReadAllBytes(url);
                result = Result.Success;
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
            isDone = true;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }
}
