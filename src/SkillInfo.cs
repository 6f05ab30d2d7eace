/*
 * Shows a popup for a skill item the player holds, found by its id rather than by list index. Init
 * turns the id into the item's code, then fills in the name, description, learn rate and weapon
 * type from propCfgMap and from skillCfgMap_1. The skillCfgMap_1 entry is keyed by the item's
 * property_value. The study button sends SendStudySkill at once. The learn button either opens a
 * confirmation tip that calls DoSell or calls DoSell directly, and DoSell sends SendLearnSkill.
 * Each path plays a sound through the warehouse panel when it is registered, then destroys the
 * popup.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

public class SkillInfo : MonoBehaviour
{
    private Transform bottomPanel;
    private Transform cangkuPanel;
    private Transform parentPanel;
    private Text description; //描述
    private Text effect;   //效果
    private Text itemName; //名字

    private Button btnLearn;
    private Button btnStudy;
    private Button btnClose;

    private Transform itemPanel;

    /// <summary>
    /// Item code found in Init; OnClickLearn reads it again to look up the sell price.
    /// </summary>
    private int skillcode;

    public int currentid;

    void Awake()
    {
        bottomPanel = GameObject.Find("bottomCanvas").transform;
        parentPanel = transform.Find("info_panel");
        
        btnLearn = parentPanel.Find("btnLearn").GetComponent<Button>();
        btnClose = transform.Find("btnClose").GetComponent<Button>();
        btnStudy = parentPanel.Find("btnStudy").GetComponent<Button>();
        description = parentPanel.Find("description").GetComponent<Text>();
        effect = parentPanel.Find("effect").GetComponent<Text>();
        itemName = parentPanel.Find("itemName").GetComponent<Text>();
        itemPanel = parentPanel.Find("itemPanel");
        cangkuPanel = GameObject.Find("cangku_panel").transform;

        EventTriggerListener.Get(btnStudy.gameObject).onClick = OnClickStudy;
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClickCancel;
        EventTriggerListener.Get(btnLearn.gameObject).onClick = OnClickLearn;
    }

    public void Init(int id)
    {
        currentid = id;
        // Linear scan in which the first item whose id matches wins. If none matches, skillcode
        // keeps its earlier value.
        for (int i = 0; i < GsGameData.Instance.propList.Count; i++)
        {
            if (GsGameData.Instance.propList[i].id == id)
            {
                skillcode = GsGameData.Instance.propList[i].code;
                break;
            }
        }

        zProp resInfo = GsGameData.Instance.propCfgMap[skillcode];
        itemName.text = "<color=" + Config.Instance.GAME_COLOR[resInfo.quality_id - 1] + ">" + resInfo.name + "</color>";
        description.text = resInfo.desc;
        // The skill entry comes from the item's property_value, not its code. success_rate is
        // divided by 1000 before the percent sign is added, and weapontype indexes WEAPONTYPE for
        // the bracketed label.
        effect.text = "学习成功几率:" + GsGameData.Instance.skillCfgMap_1[resInfo.property_value].success_rate / 1000 + "%\n" +
            "【" + Config.Instance.WEAPONTYPE[GsGameData.Instance.skillCfgMap_1[resInfo.property_value].weapontype] + "】";
        if (GsResourceManager.Instance.iconMap.ContainsKey(GsGameData.Instance.propCfgMap[skillcode].icon))
        {
            GameObject itemgo = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
            itemgo.transform.SetParent(itemPanel, false);
            GsGameItem gsGameItem = itemgo.GetComponent<GsGameItem>();
            gsGameItem.OnInit(GsGameItem.ICON_TYPE.ITEM, string.Empty, resInfo.icon, resInfo.quality_id, 0, GsGameItem.BOX_TYPE.BOX, string.Empty);
        }
    }


    public void OnClickStudy(GameObject go)
    {
        // Sends the item id stored by Init, not the item code.
        GsGameData.Instance.gamenet.SendStudySkill(currentid);
        if (UIManager.Instance.UIFormMap.ContainsKey("cangku_panel"))
        {
            PlayerStorage pStorage = UIManager.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
            SoundManager.Instance.playAudio(pStorage.audioSource, "learnskill");
        }
        OnClickCancel();
    }



    public void OnClickLearn(GameObject go)
    {
        zProp resInfo = GsGameData.Instance.propCfgMap[skillcode];
        // With Tips_Sell on, this popup stays open until the tip panel calls DoSell back. The tip
        // is parented to bottomCanvas, so destroying this popup does not remove it.
        if (Config.Instance.Tips_Sell)
        {
            GameObject at = Instantiate(Resources.Load("Prefabs/Base/tips_panel")) as GameObject;
            at.transform.SetParent(bottomPanel, false);
            TipsPanel tip = at.GetComponent<TipsPanel>();
            tip.onInit(TipsPanel.TipPanel.Sell, DoSell, resInfo.sellprice);
        }
        else
        {
            DoSell();
        }
    }

    public void DoSell()
    {
        // Sends the item id, then plays num_up and closes the popup, the same way for both the
        // direct path and the confirmation path.
        GsGameData.Instance.gamenet.SendLearnSkill(currentid);
        if (UIManager.Instance.UIFormMap.ContainsKey("cangku_panel"))
        {
            PlayerStorage pStorage = UIManager.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
            SoundManager.Instance.playAudio(pStorage.audioSource, "num_up");
        }
        OnClickCancel();
    }

    /// <summary>
    /// go defaults to null so the method serves both as the close button handler and as a plain
    /// call after a request.
    /// </summary>
    public void OnClickCancel(GameObject go = null)
    {
        Destroy(gameObject);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
