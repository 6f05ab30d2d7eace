/*
 * Fills the recharge screen from the player's vip and tolmoney properties and the VIP and pay-item
 * config. Awake caches the controls; setupRecharge must run afterwards to show the last, current
 * and next VIP badges, the progress bar toward the next level, the current level's privileges, and
 * up to six purchase cells. Level 10 is handled as the top level, with a full bar and no higher
 * badge.
 */
using Assets.Scripts.Game.Framework;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RechargePanel : GsUIForm {

    Button btnClose;
    Transform cellPanel;
    Text privilegeLable;
    Text curVIP;
    Text nextVIP;
    Text lastVIP;
    Image curVipImage;
    Image lastVipImage;
    Image nextVipImage;
    Slider slider;
    Text sliderText;

    public Sprite[] vips;
	
    private void Awake()
    {
        // myParentPanel is inherited, and the VIP info button later parents its panel to it.
        myParentPanel = transform;
        cellPanel = transform.Find("cellPanel/scrollView/content");
        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = this.OnClose;
        Button btnShowInfo = myParentPanel.Find("infoPanel/Button").GetComponent<Button>();
        EventTriggerListener.Get(btnShowInfo.gameObject).onClick = this.showVIPInfo;
        lastVIP = myParentPanel.Find("topPanel/lastVipText").GetComponent<Text>();
        nextVIP = myParentPanel.Find("topPanel/nextVipText").GetComponent<Text>();
        curVIP = myParentPanel.Find("infoPanel/vipText").GetComponent<Text>();
        lastVipImage = myParentPanel.Find("topPanel/lastVip").GetComponent<Image>();
        nextVipImage = myParentPanel.Find("topPanel/nextVip").GetComponent<Image>();
        curVipImage = myParentPanel.Find("infoPanel/vip").GetComponent<Image>();
        slider = myParentPanel.Find("topPanel/Slider").GetComponent<Slider>();
        sliderText = myParentPanel.Find("topPanel/Slider/Text").GetComponent<Text>();
        privilegeLable = myParentPanel.Find("infoPanel/scrollView/vipInfo").GetComponent<Text>();
    }

    //初始化充值界面
    public void setupRecharge()
    {
        //充值相关控件初始化
        int vipLevel =  Singleton<GsGameData>.Instance.GameProperty.GetIntValue("vip");
            if (vipLevel == 10)
            {
                // Level 10 has no next level, so the current and next labels are both ":" and the
                // next badge repeats the top sprite.
                curVIP.text = nextVIP.text = ":";
                lastVIP.text = (vipLevel - 1).ToString();
                curVipImage.sprite = nextVipImage.sprite = vips[3];
                lastVipImage.sprite = vips[2];
            }
            else
            {
                // E.g. level 6 gives sprite 1 for the last and current badges and sprite 2 for
                // level 7 as the next badge.
                int num1 = getVIPSpriteIdx(vipLevel);
                int num2 = getVIPSpriteIdx(vipLevel + 1);
                lastVipImage.sprite = curVipImage.sprite = vips[num1];
                nextVipImage.sprite = vips[num2];
                lastVIP.text = curVIP.text = vipLevel.ToString();
                // Reaching 10 next shows ":" instead of the number, matching the top-level label.
                nextVIP.text = (vipLevel + 1) == 10 ? ":" : (vipLevel + 1).ToString();

            }
            // Sprites differ in size across tiers, so each image is resized to its new sprite.
            lastVipImage.SetNativeSize();
            nextVipImage.SetNativeSize();
            curVipImage.SetNativeSize();
            slider.value = getSliderValue(vipLevel);
            // The bar value is a 0 to 1 fraction, e.g. 0.456 displays "46%".
            sliderText.text = Mathf.RoundToInt(slider.value * 100) + "%";

            //初始化VIP特权
            privilegeLable.text = string.Empty;
            // Privileges are comma-separated and numbered from 1, e.g. "a,b" becomes "1.a" and
            // "2.b" on separate lines.
            if (Singleton<GsGameData>.Instance.vipConfigCfgs[vipLevel].privilege != string.Empty)
            {
                string[] list;
                list = Singleton<GsGameData>.Instance.vipConfigCfgs[vipLevel].privilege.Split(',');
                for (int i = 0; i < list.Count(); i++)
                {
                    privilegeLable.text += (i + 1) + "." + list[i] +"\n";
                }
            }


            //物品初始化
            if (Singleton<GsGameData>.Instance.payItemList.Count == 0)
            {
                for (int i = 1; i <= 6; i++)
                {
                    cellPanel.Find("rechargeCell" + i).gameObject.SetActive(false);

                }
                Singleton<UIManager>.Instance.ShowMessage("数据未成功加载");
                return;
            }

            // Reads at most six entries from payItemList.
            for (int i = 0; i < 6 && i < Singleton<GsGameData>.Instance.payItemList.Count; i++)
            {
                // List entries are strings parsed into payItemCfg keys.
                zPayItemCfg cfg = Singleton<GsGameData>.Instance.payItemCfg[int.Parse(Singleton<GsGameData>.Instance.payItemList[i])];
                int place = cfg.place;
                // The cell is chosen by the config's place, not by list order; cells no entry
                // names keep their earlier state.
                cellPanel.Find("rechargeCell" + place).gameObject.SetActive(true);
                RechargeCell cell = cellPanel.Find("rechargeCell" + place).GetComponent<RechargeCell>();
                cell.initByCfg(cfg);
            }
    }

    /// <summary>
    /// Maps levels 0 to 3 to sprite 0, 4 to 6 to sprite 1, 7 to 9 to sprite 2, and 10 to sprite 3.
    /// </summary>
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

    /// <summary>
    /// Fraction of the way from the current level's threshold to the next one, read from the config
    /// entries at vip and vip + 1.
    /// </summary>
    private float getSliderValue(int vip)
    {
        if (vip == 10)
            return 1.0f;
        int tolLowMoney = 0;
        // Level 0 starts from a zero threshold instead of reading its config.
        if (vip > 0)
        {
            tolLowMoney = Singleton<GsGameData>.Instance.vipConfigCfgs[vip].tolmoney;
        }
        //充值总和
        float factMoney = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("tolmoney");
        //下一VIP的总充值数
        zVipConfigCfg cfg = Singleton<GsGameData>.Instance.vipConfigCfgs[vip + 1];
        // E.g. thresholds 100 and 300 with 200 paid in total give (200-100)/(300-100) = 0.5.
        return (factMoney - tolLowMoney) / (cfg.tolmoney - tolLowMoney);
    }

    public void showVIPInfo(GameObject go)
    {
        Singleton<UIManager>.Instance.CreateForm(myParentPanel, "VIPPanel", "Prefabs/Recharge/vipPanel");
    }

    /// <summary>
    /// The message argument is not read; a fixed confirmation text is shown on this panel.
    /// </summary>
    public void RecvRechargeLife(string message)
    {
        Singleton<UIManager>.Instance.TestShowMessage(transform, "充值成功,请耐心等待");

    }



}
