// Stand-in for Unity's engine scene loading (UnityEngine.SceneManagement): plain C#, scenes are host-built.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new();

        public static void AddScene(string name, Action build) => scenes[name] = build;

        // Queued to the end of the current Step, or done at once outside a Step.
        public static void LoadScene(string name)
        {
            EngineLoop.nextScene = name;
            if (!EngineLoop.inStep)
            {
                Load();
            }
        }

        internal static void Load()
        {
            var build = scenes[EngineLoop.nextScene];
            EngineLoop.nextScene = null;
            foreach (var g in EngineLoop.all.Where(g => g.transform.parent == null && !g.keep).ToList())
            {
                Object.DestroyImmediate(g);
            }
            build();
        }
    }
}
