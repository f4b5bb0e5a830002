// Stand-in for UnityEngine.SceneManagement.SceneManager. There are no scene files: loading a scene
// (Single) destroys the objects that are not DontDestroyOnLoad, then raises sceneLoaded so the host
// program can create what that scene holds; objects created during sceneLoaded belong to that scene,
// and UnloadScene destroys them. LoadSceneAsync completes at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private const string FIRST_SCENE = "Main";

        private static readonly List<string> s_Loaded = new List<string> { FIRST_SCENE };
        private static readonly List<Action> s_PendingLoads = new List<Action>();
        private static string s_Active = FIRST_SCENE;
        private static string s_Loading;

        /// <summary>
        /// Raised after a scene has loaded.
        /// </summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Raised after a scene has been unloaded.
        /// </summary>
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            s_Active = scene.name;
            return true;
        }

        /// <summary>
        /// The loaded scene with that name; an invalid Scene when there is none.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            return IsLoaded(name) ? new Scene(name) : new Scene();
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            bool done = false;
            lock (s_PendingLoads)
            {
                s_PendingLoads.Add(() =>
                {
                    Load(sceneName, mode);
                    done = true;
                });
            }
            return new AsyncOperation(() => done, () => done ? 1f : 0f);
        }

        /// <summary>
        /// Destroys the root objects of the scene (now) and forgets it.
        /// </summary>
        public static bool UnloadScene(string sceneName)
        {
            if (!IsLoaded(sceneName))
            {
                return false;
            }
            foreach (GameObject go in GameObject.AllLive())
            {
                if (go.transform.parent == null && go.m_Scene.name == sceneName && !go.m_DontDestroyOnLoad)
                {
                    go.DestroyNow();
                }
            }
            s_Loaded.Remove(sceneName);
            if (s_Active == sceneName)
            {
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
            }
            Action<Scene> unloaded = sceneUnloaded;
            if (unloaded != null)
            {
                unloaded(new Scene(sceneName));
            }
            return true;
        }

        internal static bool IsLoaded(string _Name)
        {
            return s_Loaded.Contains(_Name);
        }

        /// <summary>
        /// The scene a new GameObject joins: the one being loaded, else the active one.
        /// </summary>
        internal static Scene SceneForNewObjects()
        {
            return new Scene(s_Loading ?? s_Active);
        }

        internal static void RunPendingLoads()
        {
            Action[] loads;
            lock (s_PendingLoads)
            {
                loads = s_PendingLoads.ToArray();
                s_PendingLoads.Clear();
            }
            foreach (Action load in loads)
            {
                load();
            }
        }

        private static void Load(string _Name, LoadSceneMode _Mode)
        {
            if (_Mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.AllLive())
                {
                    if (go.transform.parent == null && !go.m_DontDestroyOnLoad && !go.m_Destroyed)
                    {
                        go.DestroyNow();
                    }
                }
                s_Loaded.Clear();
                s_Active = _Name;
            }
            if (!s_Loaded.Contains(_Name))
            {
                s_Loaded.Add(_Name);
            }
            Action<Scene, LoadSceneMode> loaded = sceneLoaded;
            if (loaded == null)
            {
                return;
            }
            string previous = s_Loading;
            s_Loading = _Name;
            try
            {
                loaded(new Scene(_Name), _Mode);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Loading = previous;
            }
        }
    }
}
