// Stand-in for the Unity engine's scene loading. buildScenes is the host's side: the scene
// builders of the build settings, which the start fills.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static readonly List<Action> buildScenes = new List<Action>();
        static int pending = -1;

        /// <summary>
        /// Destroys every object and builds the scene at the start of the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            pending = sceneBuildIndex;
        }

        internal static void LoadPending()
        {
            if (pending >= 0)
            {
                int index = pending;
                pending = -1;
                Engine.Clear();
                buildScenes[index]();
            }
        }
    }
}
