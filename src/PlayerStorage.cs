/*
 * Drives a four-tab storage screen for equipment, skills, members and props. Each tab destroys the
 * previous tab's panel, instantiates its own prefab under the content node and fills a grid from
 * the shared lists in the GsGameData singleton. The equipment, skill and member Create methods
 * rebind the shared fields (eq_content, eq_expendnum, the sort buttons, partSelect and
 * rankSelect), then call a BoxInit that adds and renames slots, which in turn calls an InfoInit
 * that draws list entry i into slot i; the prop tab instead instantiates one item per non-skill
 * prop. Click handlers recover a slot index, a member id or an action word by splitting GameObject
 * names on underscores, so the suffixes added during panel creation must stay in step with those
 * handlers. Sorting replaces the shared lists with reordered copies and redraws through the same
 * InfoInit methods.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

public class PlayerStorage : GsUIForm
{
    /// <summary>
    /// Parent for popups such as the confirmation, buy and detail boxes; Awake finds it by the
    /// global name bottomCanvas, so a scene without that object fails there.
    /// </summary>
    private Transform bottomPanel;
    Transform contentPanel;
    /// <summary>
    /// Tab number, 1 to 4, of the panel shown; OnSelectTab compares a clicked tab against it to
    /// ignore re-clicks.
    /// </summary>
    int currPanelId;
    /// <summary>
    /// Root of the panel currently shown under contentPanel; all four Create methods destroy it
    /// before instantiating the next one.
    /// </summary>
    GameObject currPanelObj;
    /// <summary>
    /// Grid slots of the current panel in index order. For the equipment, skill and member tabs
    /// these are children of eq_content named prefix_index; for the prop tab they are the items
    /// PropBoxInit creates.
    /// </summary>
    List<GameObject> cangkuList;
    /// <summary>
    /// Grid parent and count label of whichever panel was created last; these are rebound on panel
    /// switches, so methods that use them act on the current tab.
    /// </summary>
    Transform eq_content;
    Transform eq_expendnum;
    /// <summary>
    /// Maps an equipment id to the slot index it was drawn into; EquipInfoInit rebuilds it and
    /// unLcokEuipment reads it.
    /// </summary>
    Dictionary<int, int> equipPosMap;
    Button btnEquipSort;
    Transform btnQualitySort;
    /// <summary>
    /// Skill props filtered from propList in display order; ShowSkillInfo indexes it by the number
    /// in a skill slot's name.
    /// </summary>
    List<uProp> playerSkillList;
    Transform btnlevelSort;
    Transform btnforceSort;
    Button btnMemberSort;
    /// <summary>
    /// Members drawn in the member grid, in memberList order, leaving out those with place 1.
    /// </summary>
    List<zMember> headList;
    sHeadIcon playhead;
    Button btnSkillSort;
    Transform btnPartSort;
    /// <summary>
    /// Highlight images of the sort options. The equipment, skill and member Create methods
    /// reassign them, so which buttons they belong to depends on the last panel built; the skill
    /// panel sets only partSelect.
    /// </summary>
    Image partSelect;
    Transform btnRankSort;
    Image rankSelect;
    /// <summary>
    /// Background images of the tab buttons btn_1 to btn_4; a tab whose btn_dis_stat child is
    /// hidden reads as the selected one.
    /// </summary>
    Image[] btnSelect = new Image[4];
    public AudioSource audioSource;
    /// <summary>
    /// Awake has already bound the shared fields, so the equipment panel can be built at once as
    /// tab 1. The member request is sent only while recvOfflineMember is false, and the flag is set
    /// right after, so reopening this form does not ask again; the prop request is sent on every
    /// Start.
    /// </summary>
    void Start()
    {
        OnCreateEquipPanel();
        currPanelId = 1;
        if (!Singleton<GsGameData>.Instance.recvOfflineMember)
        {
            Singleton<GsGameData>.Instance.gamenet.SendGetPlayerMember();
            Singleton<GsGameData>.Instance.recvOfflineMember = true;
        }

        Singleton<GsGameData>.Instance.gamenet.SendGetProp(2);
    }
    /// <summary>
    /// Caches nodes and creates the collections before Start runs, since OnCreateEquipPanel depends
    /// on contentPanel, bottomPanel and cangkuList.
    /// </summary>
    void Awake()
    {
        myParentPanel = transform;
        contentPanel = myParentPanel.Find("content");
        audioSource = gameObject.GetComponent<AudioSource>();
        bottomPanel = GameObject.Find("bottomCanvas").transform;
        cangkuList = new List<GameObject>();
        playerSkillList = new List<uProp>();
        headList = new List<zMember>();
        equipPosMap = new Dictionary<int, int>();


        // Tab 1 starts selected: its disabled overlay is hidden and the overlays of tabs 2 to 4
        // are shown, matching the equipment panel that Start builds.
        for (int i = 0; i < 4; i++)
        {
            btnSelect[i] = myParentPanel.Find("top/btn_panel/btn_" + (i + 1)).GetComponent<Image>();
            Image btn_stat = btnSelect[i].transform.Find("btn_dis_stat").GetComponent<Image>();
            if (i == 0)
            {
                btn_stat.gameObject.SetActive(false);
            }
            else
            {
                btn_stat.gameObject.SetActive(true);
            }
            // All four tabs share OnSelectTab, which reads the tab number from the button name;
            // for example, btn_3 gives 3.
            EventTriggerListener.Get(btnSelect[i].gameObject).onClick = OnSelectTab;
        }

    }
    /// <summary>
    /// Handles a click on one option in a sort panel. It marks the option with partSelect or
    /// rankSelect, toggles the option panel through OnClickSort on the current panel's sort button,
    /// then reorders the matching shared list and redraws. The sort button field used must be the
    /// one bound by the current panel's Create method.
    /// </summary>
    public void OnSortSelect(GameObject go)
    {
        switch (go.name)
        {
            case "btn_part":
                Debuger.Log("部位排序");
                partSelect.gameObject.SetActive(true);
                rankSelect.gameObject.SetActive(false);
                OnClickSort(btnEquipSort.gameObject);
                OnPartSort();
                break;
            case "btn_score":
                Debuger.Log("评分排序");
                rankSelect.gameObject.SetActive(true);
                partSelect.gameObject.SetActive(false);
                OnClickSort(btnEquipSort.gameObject);
                OnRankSort();
                break;
            // The skill panel has a single option, so only partSelect is switched on; the skill
            // panel binds it to btn_quality.
            case "btn_quality":
                Debuger.Log("品质排序");
                partSelect.gameObject.SetActive(true);
                OnClickSort(btnSkillSort.gameObject);
                OnQualitySort();
                break;
            case "btn_level":
                Debuger.Log("等级排序");
                partSelect.gameObject.SetActive(true);
                rankSelect.gameObject.SetActive(false);
                OnClickSort(btnMemberSort.gameObject);
                OnLevelSort();
                break;
            case "btn_force":
                Debuger.Log("战力排序");
                rankSelect.gameObject.SetActive(true);
                partSelect.gameObject.SetActive(false);
                OnClickSort(btnMemberSort.gameObject);
                OnForceSort();
                break;
        }
    }
    /// <summary>
    /// Opens the Allsell_panel box under bottomPanel and picks its mode from the text after the
    /// first underscore in the button name: btnSale_sell gives SELL, btnDisassembled_resolve gives
    /// RESOLVE and btnLearn_learn gives LEARN. The box receives this form's GameObject. A name with
    /// another suffix leaves the box instantiated but not initialised, and a name with no
    /// underscore throws on nameArr[1].
    /// </summary>
    public void OnClickSell(GameObject go)
    {
        string[] nameArr = go.name.Split('_');
        GameObject confirmationPanel = Instantiate(Resources.Load("Prefabs/Cangku/Allsell_panel")) as GameObject;
        confirmationPanel.transform.SetParent(bottomPanel, false);
        ConfirmationBox confirmBox = confirmationPanel.GetComponent<ConfirmationBox>();
        if (nameArr[1] == "sell")
        {
            confirmBox.OnInit(this.gameObject, ConfirmationBox.BoxType.SELL);
        }
        if (nameArr[1] == "resolve")
        {
            confirmBox.OnInit(this.gameObject, ConfirmationBox.BoxType.RESOLVE);
        }
        if (nameArr[1] == "learn")
        {
            confirmBox.OnInit(this.gameObject, ConfirmationBox.BoxType.LEARN);
        }

    }

    public void buyOk(GameObject go)
    {
        Debuger.Log("buy_ok");
    }

    //部位排序
    public void OnPartSort()
    {
        // Orders equipment by pos, then weapontype, then grade from high to low. For example, two
        // items at pos 1 with the same weapontype and grades 5 and 8 end up as 8 then 5. The
        // result replaces the shared list, so slot order, equipPosMap and ShowEquipInfo all follow
        // the new order once EquipInfoInit redraws.
        Singleton<GsGameData>.Instance.equipmentList = Singleton<GsGameData>.Instance.equipmentList.OrderBy(i => i.pos).
            ThenBy(i => i.weapontype).ThenByDescending(i => i.grade).ToList();
        EquipInfoInit();
    }
    //评分排序
    public void OnRankSort()
    {
        // Highest grade first, with pos breaking ties; LINQ ordering is stable, so items with
        // equal keys keep their previous relative order.
        Singleton<GsGameData>.Instance.equipmentList = Singleton<GsGameData>.Instance.equipmentList.
            OrderByDescending(i => i.grade).ThenBy(i => i.pos).ToList();
        EquipInfoInit();
    }
    //品质排序
    public void OnQualitySort()
    {
        // Sorts the whole propList by quality descending, not only the skills. SkillInfoInit then
        // refilters the type 5 entries in the new order, and the prop tab shows the same order
        // when it is next built.
        Singleton<GsGameData>.Instance.propList = Singleton<GsGameData>.Instance.propList.OrderByDescending(i => i.quality).ToList();
        SkillInfoInit();
    }
    //等级排序
    public void OnLevelSort()
    {
        // Level descending, then combat descending; memberList is replaced, so MemberInfoInit
        // rebuilds headList in this order.
        Singleton<GsGameData>.Instance.memberList = Singleton<GsGameData>.Instance.memberList.OrderByDescending(i => i.level).ThenByDescending(i => i.combat).ToList();
        MemberInfoInit();
    }
    //战力排序
    public void OnForceSort()
    {
        // Same keys in reverse priority: combat first, then level.
        Singleton<GsGameData>.Instance.memberList = Singleton<GsGameData>.Instance.memberList.OrderByDescending(i => i.combat).ThenByDescending(i => i.level).ToList();
        MemberInfoInit();
    }

    public void OnOk(GameObject go)
    {
        Debuger.Log("OnOk");
    }


    /// <summary>
    /// Opens the buy box for the expand buttons. The type is the third underscore part of the
    /// button name; for example, bt_expend_equip splits into bt, expend and equip. The box's own
    /// name gets the same suffix, and the box object itself is passed to OnInit. A name with fewer
    /// than three parts throws on nameArr[2].
    /// </summary>
    public void OnShowBuyPanel(GameObject go)
    {
        string[] nameArr = go.name.Split('_');
        GameObject equipmentConfirmation = Instantiate(Resources.Load("Prefabs/buyPanel")) as GameObject;
        equipmentConfirmation.transform.SetParent(bottomPanel, false);
        BuyBox confirmation = equipmentConfirmation.GetComponent<BuyBox>();

        if (nameArr[2] == "equip")
        {
            equipmentConfirmation.name = equipmentConfirmation.name + "_equip";
            confirmation.OnInit(equipmentConfirmation, BuyBox.BoxType.EQUIP);
        }
        else if (nameArr[2] == "skill")
        {
            equipmentConfirmation.name = equipmentConfirmation.name + "_skill";
            confirmation.OnInit(equipmentConfirmation, BuyBox.BoxType.SKILL);
        }
        else if (nameArr[2] == "member")
        {
            equipmentConfirmation.name = equipmentConfirmation.name + "_member";
            confirmation.OnInit(equipmentConfirmation, BuyBox.BoxType.MEMBER);
        }


    }

    /// <summary>
    /// Replaces the current panel with the equipment bag and rebinds the shared fields to it. The
    /// suffixes added here are what the handlers parse: _0 is the sort panel state for OnClickSort,
    /// _sell and _resolve select the box mode, and _equip the buy type. EquipBoxInit runs after all
    /// bindings because it writes into eq_content and eq_expendnum.
    /// </summary>
    public void OnCreateEquipPanel()
    {
        if (currPanelObj != null)
        {
            Destroy(currPanelObj);
        }
        currPanelObj = Instantiate(Resources.Load("Prefabs/Cangku/EquipBagPanel")) as GameObject;
        currPanelObj.transform.SetParent(contentPanel, false);
        eq_content = currPanelObj.transform.Find("scrollView/content");
        eq_expendnum = currPanelObj.transform.Find("bottom/num");
        Button btnSell = currPanelObj.transform.Find("bottom/btnSale").GetComponent<Button>();
        Button btnResolve = currPanelObj.transform.Find("bottom/btnDisassembled").GetComponent<Button>();
        btnEquipSort = currPanelObj.transform.Find("bottom/btnSort").GetComponent<Button>();
        Button btnEquipExapand = currPanelObj.transform.Find("bottom/bt_expend").GetComponent<Button>();
        btnPartSort = currPanelObj.transform.Find("bottom/sortPanel_1/movePanel/btn_part").transform;
        btnRankSort = currPanelObj.transform.Find("bottom/sortPanel_1/movePanel/btn_score").transform;
        partSelect = btnPartSort.transform.Find("select_img").GetComponent<Image>();
        rankSelect = btnRankSort.transform.Find("select_img").GetComponent<Image>();
        EventTriggerListener.Get(btnPartSort.gameObject).onClick = OnSortSelect;
        EventTriggerListener.Get(btnRankSort.gameObject).onClick = OnSortSelect;
        btnEquipSort.name += "_0";
        btnSell.name += "_sell";
        btnResolve.name += "_resolve";
        btnEquipExapand.name += "_equip";
        EventTriggerListener.Get(btnEquipSort.gameObject).onClick = OnClickSort;
        EventTriggerListener.Get(btnSell.gameObject).onClick = OnClickSell;
        EventTriggerListener.Get(btnResolve.gameObject).onClick = OnClickSell;
        EventTriggerListener.Get(btnEquipExapand.gameObject).onClick = OnShowBuyPanel;
        EquipBoxInit();
        //开启此面板上的新手指引
        Singleton<TutorialManager>.Instance.tryGuide("EquipBagPanel");
    }
    /// <summary>
    /// Clears the list without destroying its entries; the slots are children of the panel and are
    /// destroyed with it.
    /// </summary>
    public void EquipBoxInit()
    {
        Debuger.Log("EquipBoxInit");
        //销毁
        if (cangkuList.Count > 0)
        {
            cangkuList.Clear();
        }
        //添加箱子
        addCangkuBox(Singleton<GsGameData>.Instance.GameProperty.GetIntValue("equipmentNum") - 50, "equipment", 2);
        // Slots are first added up to the equipmentNum capacity (see addCangkuBox). Then every
        // child of content, including those just added, is renamed equi_<index>, so the name index
        // equals the child position; for example, the 51st child becomes equi_50.
        for (int i = 0; i < eq_content.transform.childCount; i++)
        {
            GameObject equipment_img = eq_content.transform.GetChild(i).gameObject;
            equipment_img.name = ("equi_" + i);
            cangkuList.Add(equipment_img);
        }
        EquipInfoInit();
    }
    //装备信息初始化
    public void EquipInfoInit()
    {
        // Redraws the grid from equipmentList. It first hides the icon, frame and lock on every
        // slot, then draws entry i into slot equi_i. It needs at least as many slots as equipment
        // items, since Find returns null for a missing slot name.
        Debuger.Log("EquipInfoInit");
        //背包装备置空
        for (int i = 0; i < cangkuList.Count; i++)
        {
            GameObject tempObj = cangkuList[i];
            Image temp_icon = tempObj.transform.Find("obj/icon").GetComponent<Image>();
            temp_icon.gameObject.SetActive(false);
            Image temp_box = tempObj.transform.Find("obj/box").gameObject.GetComponent<Image>();
            temp_box.gameObject.SetActive(false);
            Image temp_lock = tempObj.transform.Find("obj/lock").gameObject.GetComponent<Image>();
            temp_lock.gameObject.SetActive(false);

        }
        // Rebuilt from scratch on every redraw; Dictionary.Add throws if two equipment entries
        // share an id.
        equipPosMap.Clear();
        //装备数量
        Text temp_num = eq_expendnum.GetComponent<Text>();
        // Shows used over capacity; for example, 37 items and an equipmentNum of 80 give 37/80.
        temp_num.text = Singleton<GsGameData>.Instance.equipmentList.Count + "/" + Singleton<GsGameData>.Instance.GameProperty.GetIntValue("equipmentNum");

        for (int i = 0; i < Singleton<GsGameData>.Instance.equipmentList.Count; i++)
        {
            int temp_qua = Singleton<GsGameData>.Instance.equipCfgMap[Singleton<GsGameData>.Instance.equipmentList[i].code].quality_id;
            string temp_sprite = Singleton<GsGameData>.Instance.equipCfgMap[Singleton<GsGameData>.Instance.equipmentList[i].code].icon;
            GameObject tempObj = eq_content.transform.Find("equi_" + i).gameObject;
            equipPosMap.Add(Singleton<GsGameData>.Instance.equipmentList[i].id, i);
            Image temp_icon = tempObj.transform.Find("obj/icon").GetComponent<Image>();
            // The icon is shown only when its sprite is in iconMap, and ShowEquipInfo ignores
            // slots whose icon is inactive, so an item without a sprite cannot be opened.
            if (Singleton<GsResourceManager>.Instance.iconMap.ContainsKey(temp_sprite))
            {

                temp_icon.sprite = Singleton<GsResourceManager>.Instance.iconMap[temp_sprite];
                temp_icon.gameObject.SetActive(true);

            }
            Image temp_box = tempObj.transform.Find("obj/box").gameObject.GetComponent<Image>();
            // The frame key is built from the quality id; for example, quality 3 gives
            // rata_0003_1. Unlike the icon, it is read without a ContainsKey check.
            temp_box.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + temp_qua + "_1"];
            temp_box.gameObject.SetActive(true);
            if (Singleton<GsGameData>.Instance.equipmentList[i].locked == 1)
            {
                Image temp_lock = tempObj.transform.Find("obj/lock").gameObject.GetComponent<Image>();
                temp_lock.gameObject.SetActive(true);
            }
            // Only slots holding an equipment entry get ShowEquipInfo attached in this pass.
            EventTriggerListener.Get(tempObj.gameObject).onClick = ShowEquipInfo;
        }
    }
    //显示装备信息
    void ShowEquipInfo(GameObject go)
    {
        // Ignores slots whose icon is inactive, then takes the index from the slot name; for
        // example, equi_12 reads equipmentList[12]. This matches because EquipInfoInit draws entry
        // i into slot i. The details form is created through UIManager with bottomPanel as parent.
        Debuger.Log("点击装备");
        if (!go.transform.Find("obj/icon").gameObject.activeInHierarchy)
        {
            return;
        }
        string[] nameArr = go.transform.name.Split('_');
        if (nameArr.Length >= 2)
        {
            // 显示装备详情
            zEquipmentDate equipmentDate = Singleton<GsGameData>.Instance.equipmentList[int.Parse(nameArr[1])];

            // 实例化装备详情界面
            GameObject confirmation = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "equipmentDetailsPanel", "Prefabs/Equipment/equipment_details_panel");
            EquipmentInfo info = confirmation.GetComponent<EquipmentInfo>();
            info.OnInit(equipmentDate, 0, false, false);

        }


    }

    /// <summary>
    /// Skill-bag counterpart of OnCreateEquipPanel. It rebinds eq_content, eq_expendnum,
    /// btnSkillSort and partSelect, and tags the buttons with _skill, _0 and _learn for
    /// OnShowBuyPanel, OnClickSort and OnClickSell. rankSelect is not rebound here.
    /// </summary>
    public void OnCreateSkillPanel()
    {
        if (currPanelObj != null)
        {
            Destroy(currPanelObj);
        }
        currPanelObj = Instantiate(Resources.Load("Prefabs/Cangku/SkillBagPanel")) as GameObject;
        currPanelObj.transform.SetParent(contentPanel, false);
        eq_content = currPanelObj.transform.Find("scrollView/content");
        eq_expendnum = currPanelObj.transform.Find("bottom/num");
        Button btnStudy = currPanelObj.transform.Find("bottom/btnLearn").GetComponent<Button>();
        btnSkillSort = currPanelObj.transform.Find("bottom/btnSort").GetComponent<Button>();
        Button btnWuxueExapand = currPanelObj.transform.Find("bottom/bt_expend").GetComponent<Button>();
        btnQualitySort = currPanelObj.transform.Find("bottom/sortPanel_1/movePanel/btn_quality").transform;
        partSelect = btnQualitySort.transform.Find("select_img").GetComponent<Image>();

        btnWuxueExapand.name += "_skill";
        btnSkillSort.name += "_0";
        btnStudy.name += "_learn";
        EventTriggerListener.Get(btnQualitySort.gameObject).onClick = OnSortSelect;
        EventTriggerListener.Get(btnWuxueExapand.gameObject).onClick = OnShowBuyPanel;
        EventTriggerListener.Get(btnSkillSort.gameObject).onClick = OnClickSort;
        EventTriggerListener.Get(btnStudy.gameObject).onClick = OnClickSell;
        SkillBoxInit();
        //开启此面板上的新手指引
        Singleton<TutorialManager>.Instance.tryGuide("SkillBagPanel");
    }
    //技能背包初始化
    public void SkillBoxInit()
    {
        // Same slot set-up as EquipBoxInit, but sized by wxNum and named skill_<index>.
        Debuger.Log("SkillBoxInit");
        //销毁
        if (cangkuList.Count > 0)
        {
            cangkuList.Clear();
        }
        //添加箱子
        addCangkuBox(Singleton<GsGameData>.Instance.GameProperty.GetIntValue("wxNum") - 50, "skill", 2);
        for (int i = 0; i < eq_content.transform.childCount; i++)
        {
            GameObject skill_img = eq_content.transform.GetChild(i).gameObject;
            skill_img.name = ("skill_" + i);
            cangkuList.Add(skill_img);
        }
        SkillInfoInit();
    }

    //技能背包信息初始化
    public void SkillInfoInit()
    {
        // Hides the icon and frame on every slot, rebuilds playerSkillList from the propList
        // entries whose config type is 5, and draws skill i into slot skill_i. The count label
        // uses the number of skills, not the number of props.
        Debuger.Log("SkillInfoInit");
        for (int i = 0; i < cangkuList.Count; i++)
        {
            GameObject tempObj = cangkuList[i];
            Image temp_icon = tempObj.transform.Find("obj/icon").GetComponent<Image>();
            temp_icon.gameObject.SetActive(false);
            Image temp_box = tempObj.transform.Find("obj/box").gameObject.GetComponent<Image>();
            temp_box.gameObject.SetActive(false);
        }





        if (playerSkillList.Count > 0)
        {
            playerSkillList.Clear();
        }
        //拿到技能
        int skillNum = 0;
        for (int i = 0; i < Singleton<GsGameData>.Instance.propList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].type == 5)
            {
                skillNum++;
                playerSkillList.Add(Singleton<GsGameData>.Instance.propList[i]);
            }
        }
        Text temp_num = eq_expendnum.GetComponent<Text>();
        temp_num.text = skillNum + "/" + Singleton<GsGameData>.Instance.GameProperty.GetIntValue("wxNum");

        // Needs a skill_<i> slot for every collected skill; Find returns null past the last slot.
        for (int i = 0; i < skillNum; i++)
        {
            int temp_qua = Singleton<GsGameData>.Instance.propCfgMap[playerSkillList[i].code].quality_id;
            string temp_sprite = Singleton<GsGameData>.Instance.propCfgMap[playerSkillList[i].code].icon;
            Transform tempObj = eq_content.transform.Find("skill_" + i);
            Image temp_icon = tempObj.Find("obj/icon").GetComponent<Image>();
            Image temp_box = tempObj.Find("obj/box").gameObject.GetComponent<Image>();

            // Here the quality frame is drawn only together with a found icon, so a skill whose
            // icon is missing leaves an empty-looking slot that ShowSkillInfo ignores.
            if (Singleton<GsResourceManager>.Instance.iconMap.ContainsKey(temp_sprite))
            {

                temp_icon.sprite = Singleton<GsResourceManager>.Instance.iconMap[temp_sprite];
                temp_icon.gameObject.SetActive(true);

                temp_box.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + temp_qua + "_1"];
                temp_box.gameObject.SetActive(true);
            }
            EventTriggerListener.Get(tempObj.gameObject).onClick = ShowSkillInfo;
        }

    }

    //显示武学信息
    public void ShowSkillInfo(GameObject go)
    {
        // The number after skill_ indexes playerSkillList, not propList, and that prop's id is
        // passed to SkillInfo.Init; for example, skill_2 opens the third skill in the current
        // sorted order.
        if (!go.transform.Find("obj/icon").gameObject.activeInHierarchy)
        {
            return;
        }
        string[] nameArr = go.transform.name.Split('_');
        if (nameArr.Length >= 2)
        {
            GameObject equipmentConfirmation = Instantiate(Resources.Load("Prefabs/Prop/wuxueInfo")) as GameObject;
            equipmentConfirmation.transform.SetParent(bottomPanel, false);
            SkillInfo confirmation = equipmentConfirmation.GetComponent<SkillInfo>();
            confirmation.Init(playerSkillList[int.Parse(nameArr[1])].id);
        }

    }
    //创建人物面板
    public void OnCreateMemberPanel()
    {
        // Member-bag counterpart of the other Create methods. It binds partSelect and rankSelect
        // to the level and force options, and it starts no tutorial guide.
        if (currPanelObj != null)
        {
            Destroy(currPanelObj);
        }

        currPanelObj = Instantiate(Resources.Load("Prefabs/Cangku/MemberBagPanel")) as GameObject;
        currPanelObj.transform.SetParent(contentPanel, false);
        eq_content = currPanelObj.transform.Find("scrollView/content");
        eq_expendnum = currPanelObj.transform.Find("bottom/num");
        btnMemberSort = currPanelObj.transform.Find("bottom/btnSort").GetComponent<Button>();
        Button btnMemberExapand = currPanelObj.transform.Find("bottom/bt_expend").GetComponent<Button>();
        btnlevelSort = currPanelObj.transform.Find("bottom/sortPanel_1/movePanel/btn_level").transform;
        btnforceSort = currPanelObj.transform.Find("bottom/sortPanel_1/movePanel/btn_force").transform;
        partSelect = btnlevelSort.transform.Find("select_img").GetComponent<Image>();
        rankSelect = btnforceSort.transform.Find("select_img").GetComponent<Image>();
        EventTriggerListener.Get(btnlevelSort.gameObject).onClick = OnSortSelect;
        EventTriggerListener.Get(btnforceSort.gameObject).onClick = OnSortSelect;
        btnMemberExapand.name += "_member";
        btnMemberSort.name += "_0";
        EventTriggerListener.Get(btnMemberExapand.gameObject).onClick = OnShowBuyPanel;
        EventTriggerListener.Get(btnMemberSort.gameObject).onClick = OnClickSort;
        MemberBoxInit();
    }
    //人物背包初始化
    public void MemberBoxInit()
    {
        // Sets up memItem slots sized by playerNum and names the content children member_<index>.
        Debuger.Log("MemberBoxInit");
        //销毁
        if (cangkuList.Count > 0)
        {
            cangkuList.Clear();
        }
        //添加箱子
        addCangkuBox(Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerNum") - 50, "member", 2);
        for (int i = 0; i < eq_content.transform.childCount; i++)
        {
            GameObject member_img = eq_content.transform.GetChild(i).gameObject;
            member_img.name = ("member_" + i);
            cangkuList.Add(member_img);
        }
        MemberInfoInit();
    }
    //人物背包信息初始化
    public void MemberInfoInit()
    {
        // Resets every slot by hiding the status text and name and destroying the first head icon
        // under headPanel. It then updates the count label and instantiates a fresh head prefab
        // for each member in headList. Destroy takes effect at the end of the frame, so the old
        // head still counts as a child until then.
        Debuger.Log("MemberInfoInit");
        if (headList.Count > 0)
        {
            headList.Clear();
        }
        for (int i = 0; i < cangkuList.Count; i++)
        {
            GameObject tempObj = cangkuList[i];
            Transform testname = tempObj.transform.Find("Text");
            testname.gameObject.SetActive(false);
            Transform temp_name = tempObj.transform.Find("name");
            temp_name.gameObject.SetActive(false);
            if (tempObj.transform.Find("headPanel").childCount > 0)
            {
                Destroy(tempObj.transform.Find("headPanel").GetChild(0).gameObject);
            }
        }
        Text temp_num = eq_expendnum.GetComponent<Text>();
        // The label shows memberList.Count minus one over playerNum; for example, 6 members and a
        // playerNum of 60 give 5/60. addCangkuBox writes the same figure.
        int memberNum = Singleton<GsGameData>.Instance.memberList.Count - 1;
        temp_num.text = memberNum + "/" + Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerNum");


        // Members with place 1 are left out of the grid; every other place value is shown.
        for (int i = 0; i < Singleton<GsGameData>.Instance.memberList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.memberList[i].place != 1)
            {
                headList.Add(Singleton<GsGameData>.Instance.memberList[i]);
            }
        }


        for (int i = 0; i < headList.Count; i++)
        {
            GameObject tempObj = eq_content.transform.Find("member_" + i).gameObject;
            zMember member = headList[i];
            GameObject headobj = Instantiate(Resources.Load("Prefabs/head")) as GameObject;
            playhead = headobj.GetComponent<sHeadIcon>();
            playhead.SetHeadImg(member.mHead, false);
            playhead.SetLv(member.level);
            playhead.setRan(member.reincarnation);
            playhead.setHeadBg(member.life);
            headobj.transform.SetParent(tempObj.transform.Find("headPanel"), false);
            // Any positive place other than 1 gets the deployed label; for example, place 2 shows
            // it, while place 0 shows only the name.
            if (member.place > 0)
            {
                Transform testname = tempObj.transform.Find("Text");
                testname.gameObject.SetActive(true);
                Text temp_Input = testname.GetComponent<Text>();
                temp_Input.text = "上阵中";
            }
            Transform temp_name = tempObj.transform.Find("name");

            temp_name.gameObject.SetActive(true);
            temp_name.GetComponent<Text>().text = member.nickname;
            // Appends the member id so SelectMember can parse it. Instantiate names the copy
            // head(Clone), so member 42 gives head(Clone)_42.
            headobj.name = headobj.name + "_" + member.id;
            // The handler sits on the head icon rather than on the slot.
            EventTriggerListener.Get(headobj).onClick = SelectMember;
        }

    }
    /// <summary>
    /// Reads the member id from the second underscore part of the head's name and opens
    /// moreProPanel through UIManager for that id, with the flag true.
    /// </summary>
    public void SelectMember(GameObject go)
    {
        string[] nameArr = go.name.Split('_');
        if (nameArr.Length >= 2)
        {
            //显示信息界面
            GameObject more = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "moreProPanel", "Prefabs/Juese/moreProPanel");
            MoreProperty tempInfo = more.GetComponent<MoreProperty>();
            tempInfo.OnInit(int.Parse(nameArr[1]), true);
            
        }
    }
    //创建道具面板
    public void OnCreatePropPanel()
    {
        // Prop tab: unlike the other tabs, it binds no sort, sell or expand buttons and no count
        // label; PropBoxInit builds the grid.
        if (currPanelObj != null)
        {
            Destroy(currPanelObj);
        }
        currPanelObj = Instantiate(Resources.Load("Prefabs/Cangku/ItemBagPanel")) as GameObject;
        currPanelObj.transform.SetParent(contentPanel, false);
        PropBoxInit();
    }

    //道具背包初始化
    public void PropBoxInit()
    {

        // Destroys the GameObjects in cangkuList and empties it before building. It then creates
        // one Item for each prop whose config type is not 5, so skills never appear here.
        if (cangkuList.Count > 0)
        {
            destroyObj(cangkuList);
        }
        eq_content = currPanelObj.transform.Find("scrollView/content");
        //道具信息初始化
        for (int i = 0; i < Singleton<GsGameData>.Instance.propList.Count; i++)
        {

            int temp_type = Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].type;
            if (temp_type != 5)
            {
                GameObject objprefab = Instantiate(Resources.Load("Prefabs/Cangku/Item")) as GameObject;
                objprefab.transform.SetParent(eq_content, false);
                // The name carries the index into propList, not a running count, so skill
                // positions are skipped; for example, with a skill at index 1 the items are
                // prop_0, prop_2 and so on.
                objprefab.gameObject.name = ("prop_" + i);
                int temp_qua = Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].quality_id;
                string temp_sprite = Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].icon;
                Image temp_icon = objprefab.transform.Find("obj/icon").GetComponent<Image>();
                if (Singleton<GsResourceManager>.Instance.iconMap.ContainsKey(temp_sprite))
                {

                    temp_icon.sprite = Singleton<GsResourceManager>.Instance.iconMap[temp_sprite];
                    temp_icon.gameObject.SetActive(true);

                    Image temp_box = objprefab.transform.Find("obj/box").gameObject.GetComponent<Image>();
                    temp_box.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + temp_qua + "_1"];
                    temp_box.gameObject.SetActive(true);
                }

                // The stack count is shown for every item, even when its icon is missing.
                Text temp_num = objprefab.transform.Find("obj/num").gameObject.GetComponent<Text>();
                temp_num.text = Singleton<GsGameData>.Instance.propList[i].num.ToString();
                temp_num.gameObject.SetActive(true);

                EventTriggerListener.Get(objprefab.gameObject).onClick = ShowPropInfo;
                cangkuList.Add(objprefab);
            }

        }

    }

    /// <summary>
    /// 点击显示道具详情
    /// </summary>
    public void ShowPropInfo(GameObject go)
    {

        // Creates a propInfo box under bottomPanel and passes PropInfo.Init the propList index
        // parsed from the item name; for example, prop_2 gives 2.
        string[] nameArr = go.name.Split('_');
        GameObject prop = Instantiate(Resources.Load("Prefabs/Prop/propInfo")) as GameObject;
        prop.transform.SetParent(bottomPanel, false);
        PropInfo script = prop.GetComponent<PropInfo>();
        script.Init(int.Parse(nameArr[1]));

    }

    //解锁装备
    public void unLcokEuipment(int id)
    {
        // Toggles the lock icon of one equipment item by id: equipPosMap gives its slot index, and
        // the icon's current visibility is flipped. The id must be in the map, since the indexer
        // throws otherwise. The equipment panel must also be current, because the slot is looked
        // up under eq_content.
        int i = equipPosMap[id];
        GameObject tempObj = eq_content.transform.Find("equi_" + i).gameObject;
        Image temp_lock = tempObj.transform.Find("obj/lock").gameObject.GetComponent<Image>();
        if (temp_lock.gameObject.activeInHierarchy)
        {
            temp_lock.gameObject.SetActive(false);
        }
        else
        {
            temp_lock.gameObject.SetActive(true);
        }
    }

    //增加背包格子
    public void addCangkuBox(int num, string type, int temp = 1)
    {
        // Instantiates extra slot prefabs under eq_content and refreshes the count label for the
        // given type. With temp 1 it creates num slots ending at the capacity property. With any
        // other temp, as all three callers here pass 2, it creates slots from index 50 up to the
        // capacity; for example, equipmentNum 80 adds 30 slots, and a capacity of 50 or less adds
        // none. An unknown type does nothing.
        int equipSync = 0;
        switch (type)
        {
            case "equipment":
                equipSync = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("equipmentNum");
                int temp_num1 = temp == 1 ? (equipSync - num) : 50;
                for (int i = temp_num1; i < equipSync; i++)
                {
                    GameObject objprefab = Instantiate(Resources.Load("Prefabs/Cangku/Item")) as GameObject;
                    objprefab.transform.SetParent(eq_content, false);
                }

                Text temp_expendnum = eq_expendnum.GetComponent<Text>();
                temp_expendnum.text = Singleton<GsGameData>.Instance.equipmentList.Count + "/" + Singleton<GsGameData>.Instance.GameProperty.GetIntValue("equipmentNum");

                break;
            case "skill":
                equipSync = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("wxNum");
                int temp_num2 = temp == 1 ? (equipSync - num) : 50;
                for (int i = temp_num2; i < equipSync; i++)
                {
                    GameObject objprefab = Instantiate(Resources.Load("Prefabs/Cangku/Item")) as GameObject;
                    objprefab.transform.SetParent(eq_content, false);
                }
                //显示隶属的技能数量
                int skillNum = 0;
                // Counts type 5 props the same way SkillInfoInit does, so the label matches before
                // the grid is drawn.
                for (var i = 0; i < Singleton<GsGameData>.Instance.propList.Count; i++)
                {
                    if (Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].type == 5)
                    {
                        skillNum++;
                    }
                }

                Text temp_expendnum1 = eq_expendnum.GetComponent<Text>();
                temp_expendnum1.text = skillNum + "/" + Singleton<GsGameData>.Instance.GameProperty.GetIntValue("wxNum");
                break;
            case "member":
                equipSync = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerNum");
                int temp_num3 = temp == 1 ? (equipSync - num) : 50;
                for (int i = temp_num3; i < equipSync; i++)
                {
                    // Member slots use the memItem prefab rather than Item.
                    GameObject objprefab = Instantiate(Resources.Load("Prefabs/Cangku/memItem")) as GameObject;
                    objprefab.transform.SetParent(eq_content, false);
                }
                int memberNum = Singleton<GsGameData>.Instance.memberList.Count - 1;
                Text temp_expendnum2 = eq_expendnum.GetComponent<Text>();
                temp_expendnum2.text = memberNum + "/" + Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerNum");
                break;

        }






    }

    //选择页签
    public void OnSelectTab(GameObject go = null)
    {
        // With no GameObject, it shows the equipment panel and resets currPanelId to 1 without
        // touching the tab images. Otherwise the tab number comes from the name; for example,
        // btn_4 gives 4. Clicking the current tab returns early. Any other tab is re-marked, the
        // current panel is hidden, and the chosen panel is built, which also destroys the hidden
        // one.
        if (go == null)
        {
            OnSelectPanel(1);
            currPanelId = 1;
        }
        else
        {
            string[] nameArr = go.name.Split('_');
            int id = int.Parse(nameArr[1]);
            if (id == currPanelId)
            {
                return;
            }
            for (int i = 0; i < 4; i++)
            {
                btnSelect[i] = myParentPanel.Find("top/btn_panel/btn_" + (i + 1)).GetComponent<Image>();
                Image btn_stat = btnSelect[i].transform.Find("btn_dis_stat").GetComponent<Image>();

                if ((i + 1) == id)
                {
                    btn_stat.gameObject.SetActive(false);
                }
                else
                {
                    btn_stat.gameObject.SetActive(true);
                }
            }
            Debuger.Log("currPanelobj:" + currPanelObj.gameObject.name);
            currPanelObj.gameObject.SetActive(false);
            currPanelId = id;
            OnSelectPanel(id);
        }


    }
    /// <summary>
    /// Maps tab numbers 1 to 4 to their Create methods; any other number builds nothing.
    /// </summary>
    public void OnSelectPanel(int id)
    {

        switch (id)
        {
            case 1:
                OnCreateEquipPanel();
                break;
            case 2:
                OnCreateSkillPanel();
                break;
            case 3:
                OnCreateMemberPanel();
                break;
            case 4:
                OnCreatePropPanel();
                break;
        }

    }


    //排序选择
    public void OnClickSort(GameObject go)
    {
        // Slides the sibling sortPanel_1/movePanel and flips the state digit in the sort button's
        // name: _1 moves the panel down to minus twice the button height and sets _0, while _0
        // moves it to y 0 and sets _1. The Create methods append _0, so the first click moves the
        // panel to y 0, and with a button 40 high the next click moves it to -80. The move is a
        // 0.5 second linear DOTween on local position.
        Transform sortPanel = go.transform.parent.Find("sortPanel_1/movePanel");
        string[] nameArr = go.name.Split('_');
        float yPos = 0;
        if (nameArr[1] == "1")
        {//下去
            RectTransform rect = go.GetComponent<RectTransform>();
            yPos = -rect.rect.height * 2;
            go.name = nameArr[0] + "_0";
        }
        else if (nameArr[1] == "0")
        {//上来
            yPos = 0;
            go.name = nameArr[0] + "_1";
        }
        sortPanel.DOLocalMove(new Vector3(sortPanel.localPosition.x, yPos, 0), 0.5f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// 销毁对象list
    /// </summary>
    private void destroyObj(List<GameObject> list)
    {
        // Destroys each listed object and then empties the list; PropBoxInit uses it for the items
        // it creates one by one.
        foreach (var item in list)
        {
            Destroy(item.gameObject);
        }
        list.Clear();
    }
    /// <summary>
    /// Empties and drops the four collections, then asks Unity to unload assets no longer
    /// referenced; any handler that runs on this form afterwards finds these fields null.
    /// </summary>
    public override void OnDestory()
    {
        //销毁字典
        cangkuList.Clear();
        this.cangkuList = null;
        playerSkillList.Clear();
        playerSkillList = null;
        headList.Clear();
        headList = null;
        equipPosMap.Clear();
        equipPosMap = null;
        //销毁资源
        Resources.UnloadUnusedAssets();

    }

}
