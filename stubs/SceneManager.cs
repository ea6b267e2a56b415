// Part of the plain stand-in for the Unity engine: scenes are built by what the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    // What the host registered to build each scene, by build index.
    public static readonly Dictionary<int, Action> scenes = new();
    public static int current;

    public static void LoadScene(int sceneBuildIndex)
    {
        Engine.Clear();
        current = sceneBuildIndex;
        scenes[sceneBuildIndex]();
    }
}
