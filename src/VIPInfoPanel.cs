/*
 * Lists one cell per VIP level from vipConfigCfgs, built during Awake, each with a tier sprite, a
 * level label and numbered privilege lines.
 */
using Assets.Scripts.Game.Framework;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

//显示VIP信息的界面
public class VIPInfoPanel : GsUIForm {

    Button btnClose;

    Transform cellPanel;

    public Sprite[] VipSprites;

	 void Awake() {
        myParentPanel = transform;
        cellPanel = transform.Find("vipCellPanel/content");
        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = this.OnClose;
        initPanel();
	}

    public void initPanel()
    {
        // Looks up keys 1 to Count, skipping missing ones, so a level above the map's entry count
        // is not listed.
        for (int i = 0; i < Singleton<GsGameData>.Instance.vipConfigCfgs.Count; i++)
        {
            if (!Singleton<GsGameData>.Instance.vipConfigCfgs.ContainsKey(i+1))
                continue;
            zVipConfigCfg cfg = Singleton<GsGameData>.Instance.vipConfigCfgs[i+1];
            GameObject gobj = Instantiate(Resources.Load("Prefabs/Recharge/vipCell")) as GameObject;
            gobj.transform.SetParent(cellPanel, false);
            Image vipSprite = gobj.transform.Find("icon").GetComponent<Image>();
            // Uses the same level-to-sprite mapping as the recharge panel, so VipSprites needs
            // four entries.
            vipSprite.sprite = VipSprites[this.getVIPSpriteIdx(cfg.viplevel)];
            // Level 10 is labelled ":" as on the recharge panel.
            gobj.transform.Find("vip").GetComponent<Text>().text = cfg.viplevel == 10? ":" : cfg.viplevel.ToString();
            Text infoText = gobj.transform.Find("info/text").GetComponent<Text>();
            infoText.text = string.Empty;
            // Privileges are comma-separated and numbered from 1 on their own lines.
            string[] array = cfg.privilege.Split(',');
            for (int j = 0; j < array.Count(); j++)
            {
                infoText.text += (j + 1) + "." + array[j] + "\n";
            }
        }
    }

    private int getVIPSpriteIdx(int vip)
    {
        if (vip == 10)
            return 3;
        if (vip >= 7)
            return 2;
        if (vip >= 4)
            return 1;
        return 0;
    }

    public override void OnDestory()
    {
        
    }

}
