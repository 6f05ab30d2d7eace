using UnityEngine;

/// <summary>
/// Base of the game's managers: Instance finds the one component of type T in the scene, or makes
/// it on a new object named after T that is kept across scene loads. A destroyed instance counts as
/// null, so the next use of Instance makes a new one.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    instance = go.AddComponent<T>();
                    DontDestroyOnLoad(go);
                }
            }
            return instance;
        }
    }

    private void OnDestroy()
    {
        OnSubDiscard();
    }

    /// <summary>
    /// Called when the singleton's object is destroyed, so a subclass can release what it holds.
    /// </summary>
    public virtual void OnSubDiscard()
    {
    }
}
