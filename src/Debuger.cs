using UnityEngine;

/// <summary>
/// The game's log: hands each message on to Unity's console.
/// </summary>
public static class Debuger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }
}
