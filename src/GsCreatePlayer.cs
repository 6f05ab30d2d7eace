using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The create-player scene's script (on "GameObject"): loads the creation form under "Canvas",
/// where PageView turns the three life pages, the random button draws a new face and the confirm
/// button creates the character. Once the server has created it, the starting gift is asked for
/// and the profile is loaded, which opens the main game.
/// </summary>
public class GsCreatePlayer : MonoBehaviour
{
    private InputField nameInput;
    private sHeadIcon headIcon;
    private PlayerHead head;
    private int life = 1;

    private void Start()
    {
        GameObject panel = Instantiate(Resources.Load("Prefabs/CreatePlayer/create_panel")) as GameObject;
        panel.name = "create_panel";
        panel.transform.SetParent(GameObject.Find("Canvas").transform, false);
        nameInput = panel.transform.Find("nameInput").GetComponent<InputField>();
        GameObject headObj = Instantiate(Resources.Load("Prefabs/head")) as GameObject;
        headObj.transform.SetParent(panel.transform.Find("headPanel"), false);
        headIcon = headObj.GetComponent<sHeadIcon>();
        EventTriggerListener.Get(panel.transform.Find("btn_random").gameObject).onClick = OnClickRandom;
        EventTriggerListener.Get(panel.transform.Find("btn_confirm").gameObject).onClick = OnClickConfirm;
        // The scene change that opened this scene showed the loading mask.
        Singleton<UIManager>.Instance.endLoading();
        OnClickRandom(null);
    }

    /// <summary>
    /// PageView reports the page shown, 0 to 2; the character's life is 1 to 3.
    /// </summary>
    public void onChangeLifePage(int page)
    {
        life = page + 1;
    }

    private void OnClickRandom(GameObject go)
    {
        head = Singleton<GsGameData>.Instance.RandHead();
        headIcon.SetHeadImg(head, false);
    }

    private void OnClickConfirm(GameObject go)
    {
        JsonData json = new JsonData();
        json["nickname"] = nameInput.text;
        JsonData diyface = new JsonData();
        diyface.SetJsonType(JsonType.Array);
        for (int i = 0; i < head.Heads.Length; i++)
        {
            diyface.Add(head.Heads[i]);
        }
        json["diyface"] = diyface;
        json["life"] = life;
        Singleton<GsGameData>.Instance.gamenet.SendCreatePlayer(json.ToJson());
    }

    /// <summary>
    /// Asks for the starting gift of the chosen life, then loads the profile, whose reply opens
    /// the main game.
    /// </summary>
    public void onRecvCreatPlayer()
    {
        Singleton<GsGameData>.Instance.gamenet.sendGetInitGift(life);
        Singleton<GsGameData>.Instance.gamenet.SendGetAllProperty();
    }
}
