using System.Collections;
using Assets;
using UnityEngine;

/// <summary>
/// The first scene's script (on "Main Camera"): connects to the server, checks the client version
/// and the config tables, loads the tables and goes on to the login scene.
/// </summary>
public class GsLogo : MonoBehaviour
{
    private void Start()
    {
        SerializerHelper.Debug = Debuger.Log;
        StartCoroutine(Connect());
    }

    /// <summary>
    /// GsGameData makes its GsGameNet in its own Start, so this waits for it, connects, and asks
    /// for the version once the connection is up. The version reply goes on with the config check,
    /// which ends in startLoadCfg.
    /// </summary>
    private IEnumerator Connect()
    {
        GsGameData data = Singleton<GsGameData>.Instance;
        while (data.gamenet == null)
        {
            yield return null;
        }
        data.gamenet.Content();
        while (!data.gamenet.isConnect)
        {
            yield return null;
        }
        data.gamenet.SendGetClientVersion();
    }

    /// <summary>
    /// Loads every config table, one per frame, then opens the login scene.
    /// </summary>
    public void startLoadCfg()
    {
        StartCoroutine(LoadCfg());
    }

    private IEnumerator LoadCfg()
    {
        for (int i = 0; i <= 17; i++)
        {
            Singleton<GsGameData>.Instance.loadGameCfg(i);
            yield return null;
        }
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneId.GsLogin);
    }
}
