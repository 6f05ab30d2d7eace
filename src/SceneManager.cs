using UnityEngine;

/// <summary>
/// Changes between the game's scenes, which are named as the SceneId members.
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
    public enum SceneId
    {
        GsLogin,
        GsCreatePlayer,
        GsMainGame,
    }

    /// <summary>
    /// Loads the scene id. closeForms closes every registered form first; showLoading shows the
    /// loading mask, which the next scene's script (or the first reply it waits for) ends.
    /// </summary>
    public void ChangeScene(SceneId id, bool closeForms = false, bool showLoading = false)
    {
        if (closeForms)
        {
            Singleton<UIManager>.Instance.CloseAllForm();
        }
        if (showLoading)
        {
            Singleton<UIManager>.Instance.startLoading();
        }
        Application.LoadLevel(id.ToString());
    }
}
