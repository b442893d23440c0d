// Stand-in for Unity's scene management (UnityEngine.SceneManagement): each scene is made by the builder
// that the host registered under its name; loads are carried out at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public int handle;
        public bool loaded, woken;
    }

    public struct Scene
    {
        internal readonly SceneData d;

        internal Scene(SceneData d) { this.d = d; }

        public string name => d?.name;
        public bool isLoaded => d != null && d.loaded;

        public static bool operator ==(Scene a, Scene b) => a.d == b.d;
        public static bool operator !=(Scene a, Scene b) => a.d != b.d;
        public override bool Equals(object o) => o is Scene s && s.d == d;
        public override int GetHashCode() => d?.handle ?? 0;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode)> pending = new List<(string, LoadSceneMode)>();
        static SceneData active, building;
        static int handles;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void AddBuilder(string sceneName, Action build) { builders[sceneName] = build; }

        public static int sceneCount => scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(scenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name));
        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.d == null || !scene.d.loaded) return false;
            active = scene.d;
            return true;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, mode));

        // Where a new GameObject goes: the scene being built, else the active one (made if there is none).
        internal static SceneData TargetScene()
        {
            if (building != null) return building;
            if (active == null)
            {
                active = new SceneData { name = "Untitled", handle = ++handles, loaded = true, woken = true };
                scenes.Add(active);
            }
            return active;
        }

        internal static void ProcessLoads()
        {
            var list = pending.ToList();
            pending.Clear();
            foreach (var p in list) Load(p.name, p.mode);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has no builder.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in Engine.LiveObjects().Where(g => g.transform.parent == null).ToList()) Engine.DestroyNow(g);
                scenes.Clear();
                active = null;
            }
            SceneData s = new SceneData { name = name, handle = ++handles };
            scenes.Add(s);
            building = s;
            try { build(); }
            catch (Exception e) { Engine.Report(e); }
            finally { building = null; }
            if (active == null) active = s;
            s.woken = true;
            // Objects wake in the order the builder made them.
            foreach (GameObject g in Engine.LiveObjects().Where(g => g.sceneData == s).ToList())
                foreach (Behaviour b in g.comps.OfType<Behaviour>().ToList()) Engine.Refresh(b);
            s.loaded = true;
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
            {
                try { h(new Scene(s), mode); }
                catch (Exception e) { Engine.Report(e); }
            }
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            active = building = null;
            sceneLoaded = null;
        }
    }
}
