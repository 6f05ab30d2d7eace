// Does Unity's part for the game: the scenes (whose files are not written) as their named root
// objects with the scene's script, the player settings, and the first scene.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class GameHost
{
    /// <summary>Each scene's root objects and the components on them (types found by name).</summary>
    public static readonly (string Scene, (string Root, string[] Components)[] Roots)[] Scenes =
    {
        ("GsLogo", new[] { ("Main Camera", new[] { "GsLogo", "AudioSource" }) }),
        ("GsLogin", new[] { ("Main Camera", new[] { "AudioSource" }), ("Canvas", new[] { "GsLogin" }), ("bottomCanvas", new string[0]) }),
        ("GsCreatePlayer", new[] { ("Main Camera", new[] { "AudioSource" }), ("Canvas", new string[0]), ("bottomCanvas", new string[0]), ("GameObject", new[] { "GsCreatePlayer" }) }),
        ("GsMainGame", new[] { ("Main Camera", new[] { "AudioSource" }), ("Canvas", new[] { "GsMainGame" }), ("bottomCanvas", new string[0]) }),
    };

    /// <summary>Resets the stand-in, sets the settings and loads GsLogo (at the end of the first frame).</summary>
    public static void Start(string persistentDataPath)
    {
        StandIn.Reset();
        StandIn.ResourcesPath = FindResources();
        StandIn.Version = "1.0";
        StandIn.PersistentDataPath = persistentDataPath;
        StandIn.DeviceId = "host-device-0001";
        Directory.CreateDirectory(persistentDataPath);
        Assembly.Load("Game");
        StandIn.SceneLoader = LoadScene;
        UnityEngine.SceneManagement.SceneManager.LoadScene("GsLogo");
    }

    static void LoadScene(string name)
    {
        var scene = Scenes.FirstOrDefault(s => s.Scene == name);
        if (scene.Roots == null) throw new InvalidOperationException("No scene named " + name);
        foreach (var (rootName, components) in scene.Roots)
        {
            var root = new GameObject(rootName);
            // each root fills the screen, as a canvas does
            ((RectTransform)root.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
            foreach (string component in components) root.AddComponent(FindType(component, name));
        }
    }

    static Type FindType(string name, string scene)
    {
        Type type = AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name))
            .FirstOrDefault(t => t != null);
        if (type == null) throw new InvalidOperationException("Scene " + scene + " needs the component " + name + ", which no loaded assembly has (is the game's scene script written?)");
        return type;
    }

    /// <summary>src/Assets/Resources, found by walking up from the program's folder.</summary>
    static string FindResources()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string path = Path.Combine(dir.FullName, "src", "Assets", "Resources");
            if (Directory.Exists(path)) return path;
        }
        throw new DirectoryNotFoundException("src/Assets/Resources not found above " + AppContext.BaseDirectory);
    }
}
