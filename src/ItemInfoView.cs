/*
 * Popup showing an item's icon, name, effect and description. Awake finds the text fields and
 * makes the close button destroy the popup. onInit then reads either the prop or the equipment
 * config for the code, colors the name by quality, fills the texts, and places an IconItem prefab
 * inside itemPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

public class ItemInfoView : MonoBehaviour {
    /// <summary>
    /// 道具/装备 详细介绍
    /// </summary>
    int itemcode = 0;
    Transform itemPanel;
    Text itemName;
    Text effectText;
    Text descriptionText;

    void Awake()
    {
        this.itemPanel = transform.Find("info_panel/itemPanel");
        this.itemName = transform.Find("info_panel/itemName").GetComponent<Text>();
        this.effectText = transform.Find("info_panel/effect").GetComponent<Text>();
        this.descriptionText = transform.Find("info_panel/description").GetComponent<Text>();
        EventTriggerListener.Get(transform.Find("bt_close").gameObject).onClick = (go) => { Destroy(this.gameObject); };
    }
    /// <summary>
    /// 根据type传道具还是装备信息上来
    /// </summary>
    /// <param name="code">道具/装备  编码</param>
    /// <param name="type">1为道具,0为装备</param>
    public bool onInit(int code,int type = 1)
    {
        this.itemcode = code;
        string icon = string.Empty;
        int qua = 1;
        // Any type other than 1, not only 0, takes the equipment branch.
        if (type == 1)
        {
            zProp data = Singleton<GsGameData>.Instance.propCfgMap[code];
            icon = data.icon;
            qua = data.quality_id;
            // quality_id is 1-based, so quality 1 uses GAME_COLOR[0].
            this.itemName.text = "<color="+Singleton<Config>.Instance.GAME_COLOR[data.quality_id - 1]+">" + data.name + "</color>";
            // Props of type 5 get a weapon-type tag in 【】, found through the skill config row that
            // property_value points to.
            if (data.type == 5)
            {
                this.descriptionText.text = "【"+ Singleton<Config>.Instance.WEAPONTYPE[Singleton<GsGameData>.Instance.skillCfgMap_1[data.property_value].weapontype]+"】"+data.desc;
            }
            else
            {
                this.descriptionText.text = data.desc;
            }
            this.effectText.text = "效果:" + data.effect;
        }
        else
        {
            zEquipmentCfg data = Singleton<GsGameData>.Instance.equipCfgMap[code];
            icon = data.icon;
            qua = data.quality_id;
            this.itemName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[data.quality_id - 1] + ">" + data.name + "</color>";
            this.descriptionText.text = "聚齐该装备的六种品质+融天石材料,即可合成至神级品质.";
            this.effectText.text = "有概率合成神级品质装备";
        }
        // The icon uses the same quality value as the name color, read from whichever config was
        // chosen above.
        GameObject go = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        go.transform.SetParent(itemPanel, false);
        GsGameItem item = go.GetComponent<GsGameItem>();
        item.OnInit(GsGameItem.ICON_TYPE.ITEM, string.Empty, icon,qua,0,GsGameItem.BOX_TYPE.NOBOX, string.Empty, false);
        // Returns true whenever the icon is created; nothing in this method returns false.
        return true;
    }
}
