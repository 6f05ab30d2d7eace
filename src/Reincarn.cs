/*
 * Describes a character's reincarnation (炼体) step and performs it when the button is pressed. init
 * picks the title and text by PageType and binds the button only for Lianti. OnClickLianti reads
 * the member from GsGameData.memberMap, raises its reincarnation count locally, opens the
 * lianti_panel form, sends sendRebuilding with the silver cost and refreshes juese_panel. The
 * first step is free; later ones need a confirmation dialog and enough silver.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

/// <summary>
/// 转生面板
/// </summary>
public class Reincarn : GsUIForm
{


    private Transform parentPanel;
    private Transform bottomPanel;
    private Button btClose;
    private Button btnDown;

    /// <summary>
    /// Member chosen in init and looked up again on each click.
    /// </summary>
    private int memberid;

    /// <summary>
    /// 页面类型
    /// </summary>
    public enum PageType
    {
        Lianti = 0   //炼体
    }

    private Text titleText;

    private Text descriptionText;

    /// <summary>
    /// Indexed by PageType; index 1 has no matching enum value.
    /// </summary>
    private string[] titleStrings = new string[] { "炼体", "丹药" };

    private string[] descriptStrings = new string[] { "1.每满100级可炼体,每提升100级后炼,可增加1重\n2.炼体越高,分配的随机基础属性点也相应提高,随机分配后不满意可选择重新分配按钮再次分配\n3.每次炼体,角色的丹药使用上限越高", string.Empty };


    private void Start()
    {

    }

    private void Awake()
    {
        parentPanel = this.transform;
        btClose = parentPanel.Find("bt_close").GetComponent<Button>();

        // Forms opened from here are parented to the scene object bottomCanvas, found by name once
        // in Awake.
        bottomPanel = GameObject.Find("bottomCanvas").transform;

        descriptionText = parentPanel.Find("scrollView/Text").GetComponent<Text>();
        titleText = parentPanel.Find("bg_title/Text").GetComponent<Text>();
        btnDown = parentPanel.Find("btn").GetComponent<Button>();

        EventTriggerListener.Get(btClose.gameObject).onClick = OnClose;
 
    }

    /*
     * tp:页面类型：lianti 炼体界面
     */
    public void init(PageType tp, int memberid)
    {
        this.memberid = memberid;
        titleText.text = titleStrings[(int)tp];

        // Other page types get a title only, with no description or button handler.
        if ((int)tp == (int)PageType.Lianti)
        {
            descriptionText.text = descriptStrings[(int)tp];
            EventTriggerListener.Get(btnDown.gameObject).onClick = OnClickLianti;
        }


    }

    public void OnClickLianti(GameObject go)
    {
        zMember member = Singleton<GsGameData>.Instance.memberMap[memberid];               //成员

        //首次炼体不需要花费任何代价
        if (member.reincarnation == 0)
        {

            // A member with no reincarnations gets the first one free: the count is raised locally
            // and sendRebuilding is sent with cost 0.
            member.reincarnation++;

            var panelobj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "lianti_panel", "Prefabs/Juese/lianti_panel");   //炼体界面
            var component = panelobj.GetComponent<Lianti>();

            component.Init(memberid);

            Singleton<GsGameData>.Instance.gamenet.sendRebuilding(memberid, 0);

            // Refreshes the character panel registered as juese_panel so it shows the new count.
            var playerInfoToShow = Singleton<UIManager>.Instance.UIFormMap["juese_panel"].GetComponent<PlayerProperty>();    //角色面板

            playerInfoToShow.ShowPlayerInfo(memberid);
        }

        // 检查重生次数是否要求和持有的银两
        else if (member.reincarnation > 0 && member.level / 100 > member.reincarnation)
        {
            // Allowed only when level/100 exceeds the current count; the cost is level/100 ×
            // 100000 silver. For level 350 and count 2, 3 > 2 gives cost 300000, shown as 3重. At
            // level 250 with count 2 nothing happens except the close.
            Singleton<UIManager>.Instance.ShowAlertView("确认花费" + (member.level / 100) * 100000 + "银两进行(" + (member.level / 100) + "重)炼体?", "提示", (go2) =>
            {

                // Silver is checked only after the player confirms, against the same cost shown in
                // the dialog.
                if (Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver") >= (member.level / 100) * 100000)
                {

                    member.reincarnation++;

                    var panelobj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "lianti_panel", "Prefabs/Juese/lianti_panel");   //炼体界面
                    var component = panelobj.GetComponent<Lianti>();

                    component.Init(memberid);

                    Singleton<GsGameData>.Instance.gamenet.sendRebuilding(memberid, (member.level / 100) * 100000);

                    var playerInfoToShow = Singleton<UIManager>.Instance.UIFormMap["juese_panel"].GetComponent<PlayerProperty>();    //角色面板

                    playerInfoToShow.ShowPlayerInfo(memberid);

                }
                else
                {
                    Singleton<UIManager>.Instance.ShowMessage("银两不足");
                }

            });
        }

        // The panel closes right after the click in every branch, including before the dialog is
        // answered.
        OnClose(null);
    }
}
