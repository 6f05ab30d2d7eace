/*
 * Drives a character-properties screen for a party of up to five members, all read from the shared
 * GsGameData singleton. Awake resolves every child widget by path and wires click handlers. Start
 * places member heads in slots 1 to 5 and selects slot 1, which fills the stats, equipment and
 * skill panels for that member. Clicked objects carry their data in their names, joined with
 * underscores, and each handler splits the name to recover slot, member id or skill code. Network
 * replies come back through public methods such as OnRecvGetMemberEquip, OnUpEquip and
 * OnDownEquip, which redraw the affected panels.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

public class PlayerProperty : GsUIForm
{
    private Transform playerPanel;
    private Transform bottomPanel;
    private RectTransform scrollView;
    private RectTransform scrollContent;
    private Slider expSilder;
    private Slider danyaoSlider;

    private Text exp;
    private Text danyao;
    private Text hpText;
    private Text magicText;
    private Text playerNameText;
    private Text combatText;
    private Text rootBoneText;
    private Text defText;
    private Text bodyMethodText;
    private Text internalWorkText;
    private Text strengthText;
    private Text hitText;
    private Text dodgeText;
    private Text speedText;

    private Button btnMorePro;
    private Button btnlunhui;
    private Button btnzhuansheng;

    private Transform equipmentPanel;
    private Transform skillPanel;
    private Transform[] memberItems;
    private Button btnQuickChange;
    private Button btnFormation;
    private Button btnChangeMember;

    /// <summary>
    /// The player's own member id, read from the "playerid" game property in Start. Selecting this
    /// member shows the formation button; selecting any other member shows the change-member button
    /// instead.
    /// </summary>
    private int memberid_1;
    /// <summary>
    /// Member id parsed from the most recently clicked head. Equipment, skill, lunhui and
    /// reincarnation actions all act on this id.
    /// </summary>
    private int select_Id;

    /// <summary>
    /// Id of the member whose details are on screen. SelectMember compares it with the new id and
    /// skips the whole redraw when they match.
    /// </summary>
    private int currSelectId;

    /// <summary>
    /// Cleared and destroyed by ClearEquipList, but nothing shown here ever adds to it; the live
    /// equipment icons are tracked in equipItemMap.
    /// </summary>
    private List<GameObject> equipSkillList;
    /// <summary>
    /// Head icon objects keyed by formation slot (1 to 5), so memberHeadMap[1] is the head in the
    /// first slot.
    /// </summary>
    public Dictionary<int, GameObject> memberHeadMap;
    /// <summary>
    /// Equipment and skill icon objects keyed by slot position 1 to 10. Each slot holds at most one
    /// icon, because adding an icon first destroys the one already stored for that position.
    /// </summary>
    private Dictionary<int, GameObject> equipItemMap;
    private Dictionary<int, GameObject> skillItemMap;

    public AudioSource audioSource;

    /// <summary>
    /// Start runs after Awake, so memberItems and the buttons already exist when the heads are
    /// added here.
    /// </summary>
    void Start()
    {
        // Each member whose place lies between 1 and 5 gets a head; members outside that range are
        // left off this screen.
        Singleton<GsGameData>.Instance.gamenet.SendGetProp(2);

        memberHeadMap = new Dictionary<int, GameObject>();
        equipItemMap = new Dictionary<int, GameObject>();
        skillItemMap = new Dictionary<int, GameObject>();
        for (int i = 0; i < Singleton<GsGameData>.Instance.memberList.Count; i++)
        {
            zMember _member = Singleton<GsGameData>.Instance.memberList[i];
            if (_member.place >= 1 && _member.place <= 5)
            {
                AddMemberToPanel(_member.id, _member.place);
            }
        }
        // The flag stops the member request from being sent again each time this form is opened.
        if (!Singleton<GsGameData>.Instance.recvOfflineMember)
        {
            Singleton<GsGameData>.Instance.gamenet.SendGetPlayerMember();
            Singleton<GsGameData>.Instance.recvOfflineMember = true;
        }
        equipSkillList = new List<GameObject>();
        memberid_1 = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerid");
        // Selecting the head in slot 1 draws the first member's details. This lookup expects some
        // member to hold place 1.
        SelectMember(memberHeadMap[1]);
    }

    public override void Awake()
    {
        base.Awake();

        // Unity calls Awake before Start, so every widget reference is resolved before Start's
        // first selection uses it.
        formLv = FORM_LV.LV1;

		myParentPanel = transform;
        audioSource = GetComponent<AudioSource>();
        playerPanel = myParentPanel.Find("playerPanel").transform;
        bottomPanel = GameObject.Find("bottomCanvas").transform;
        memberItems = new Transform[5];
        expSilder = myParentPanel.Find("scrollView/scrollContent/property/exp/Slider").GetComponent<Slider>();
        danyaoSlider = myParentPanel.Find("scrollView/scrollContent/property/danyao/Slider").GetComponent<Slider>();
        exp = myParentPanel.Find("scrollView/scrollContent/property/exp/val_text").GetComponent<Text>();
        danyao = myParentPanel.Find("scrollView/scrollContent/property/danyao/val_text").GetComponent<Text>();
        hpText = myParentPanel.Find("scrollView/scrollContent/property/hp/val_text").GetComponent<Text>();
        magicText = myParentPanel.Find("scrollView/scrollContent/property/magic/val_text").GetComponent<Text>();
        playerNameText = myParentPanel.Find("scrollView/scrollContent/property/name_text").GetComponent<Text>();

        rootBoneText = myParentPanel.Find("scrollView/scrollContent/property/bg1/root_bone").GetComponent<Text>();
        defText = myParentPanel.Find("scrollView/scrollContent/property/bg1/def").GetComponent<Text>();
        bodyMethodText = myParentPanel.Find("scrollView/scrollContent/property/bg2/body_methods").GetComponent<Text>();
        internalWorkText = myParentPanel.Find("scrollView/scrollContent/property/bg3/internal_work").GetComponent<Text>();
        strengthText = myParentPanel.Find("scrollView/scrollContent/property/bg4/strength").GetComponent<Text>();
        hitText = myParentPanel.Find("scrollView/scrollContent/property/bg2/hit").GetComponent<Text>();
        dodgeText = myParentPanel.Find("scrollView/scrollContent/property/bg3/dodge").GetComponent<Text>();
        speedText = myParentPanel.Find("scrollView/scrollContent/property/bg4/speed").GetComponent<Text>();
        combatText = myParentPanel.Find("scrollView/scrollContent/property/combat/Text").GetComponent<Text>();
        equipmentPanel = myParentPanel.Find("scrollView/scrollContent/eq_skill/equipment/equipment_item_panel");
        skillPanel = myParentPanel.Find("scrollView/scrollContent/eq_skill/skill/skill_item_panel");

        btnMorePro = myParentPanel.Find("scrollView/scrollContent/eq_skill/equipment/bt_more_property").GetComponent<Button>();
        btnlunhui = myParentPanel.Find("scrollView/scrollContent/property/btnlunhui").GetComponent<Button>();
        btnzhuansheng = myParentPanel.Find("scrollView/scrollContent/property/btnzhuansheng").GetComponent<Button>();
        btnQuickChange = myParentPanel.Find("scrollView/scrollContent/eq_skill/equipment/btn_quickchange").GetComponent<Button>();
        btnFormation = myParentPanel.Find("scrollView/scrollContent/eq_skill/equipment/btn_formation").GetComponent<Button>();
        btnChangeMember = myParentPanel.Find("scrollView/scrollContent/eq_skill/equipment/btn_change_member").GetComponent<Button>();

        EventTriggerListener.Get(btnQuickChange.gameObject).onClick = OnClickQuickChange;
        EventTriggerListener.Get(btnFormation.gameObject).onClick = ShowFormation;
        EventTriggerListener.Get(btnlunhui.gameObject).onClick = OnClickLunhui;

        // currSelectId is still 0 here, so the button starts named "1_1_0". OnClickUpMember splits
        // such a name into a leading 1, slot and member id.
        btnChangeMember.name = "1_"+1+"_"+ currSelectId;
        EventTriggerListener.Get(btnChangeMember.gameObject).onClick = OnClickUpMember;
        btnChangeMember.gameObject.SetActive(false);

        // Each slot gets its head_shadow renamed "headshadow_1" to "headshadow_5", so a click on
        // an empty slot can be traced back to its 1-based position. Slot i in memberItems matches
        // place i+1.
        for (int i = 0; i < 5; i++)
        {
            memberItems[i] = myParentPanel.Find("playerPanel/ProMember_" + i);
            memberItems[i].Find("headBox").gameObject.SetActive(false);
            Image img = memberItems[i].Find("head_shadow").GetComponent<Image>();
            img.name = "headshadow_" + (i + 1);
            EventTriggerListener.Get(img.gameObject).onClick = OnClickUpMember;
        }
        EventTriggerListener.Get(btnMorePro.gameObject).onClick = ShowMorePro;
    }

    /// <summary>
    /// Stores the given id, but the choice between the formation and change-member buttons tests
    /// select_Id, the last clicked member. The button name is rebuilt as "1_pos_id" for
    /// OnClickUpMember to parse.
    /// </summary>
    public void SetBtnChangeMember(int _currSelectId, int pos)
    {
        currSelectId = _currSelectId;
        if (select_Id == memberid_1)
        {
            btnFormation.gameObject.SetActive(true);
            btnChangeMember.gameObject.SetActive(false);
        }
        else
        {
            btnFormation.gameObject.SetActive(false);
            btnChangeMember.gameObject.SetActive(true);
            btnChangeMember.name = "1_" + pos + "_" + currSelectId;
        }
    }

    /// <summary>
    /// Danyao capacity grows with reincarnation as reincarnation*200+100. For example,
    /// reincarnation 2 gives 500, so 250 used fills the slider to 0.5. The head for the member's
    /// place must already be in memberHeadMap.
    /// </summary>
    public void ShowPlayerInfo( int id =0)
    {
        zMember _member = Singleton<GsGameData>.Instance.memberMap[id];
        expSilder.value = (float)_member.exp / (float)_member.levelexp;
        exp.text = _member.exp + "/" + _member.levelexp;
        memberHeadMap[_member.place].GetComponent<sHeadIcon>().setRan(_member.reincarnation);
        memberHeadMap[_member.place].GetComponent<sHeadIcon>().SetLv((int)_member.level);
        danyaoSlider.value = (float)_member.userdanyaonum / (float)(_member.reincarnation * 200 + 100);
        danyao.text = _member.userdanyaonum + "/" + (_member.reincarnation * 200 + 100);
    }
    /// <summary>
    /// Replaces any head already stored at _pos, then builds a new one. The map key is _pos, but
    /// the head is parented under the slot given by the member's own place field.
    /// </summary>
    private void AddMemberToPanel(int _id,int _pos)
    {
        if (memberHeadMap.ContainsKey(_pos))
        {
            DeleteMemberFormPanel(_pos);
        }

        zMember _member = Singleton<GsGameData>.Instance.memberMap[_id];
        GameObject head = Instantiate(Resources.Load("Prefabs/head"))as GameObject;
        sHeadIcon headIcon = head.GetComponent<sHeadIcon>();
        headIcon.SetHeadImg(_member.mHead, false);
        headIcon.SetLv((int)_member.level);
        headIcon.setRan(_member.reincarnation);
        headIcon.setHeadBg(_member.life);
        head.transform.SetParent(memberItems[_member.place-1].transform.Find("headItem").transform,false);
        // Instantiate names the copy "head(Clone)", so the result reads like "head(Clone)_2_1005".
        // SelectMember splits this on '_' to get slot 2 and member id 1005.
        head.name = head.name + "_" + _member.place+"_"+_member.id;
        EventTriggerListener.Get(head).onClick = SelectMember;
        memberItems[_member.place - 1].transform.Find("headItem").gameObject.SetActive(true);
        memberHeadMap.Add(_pos, head);
    }

    /// <summary>
    /// _pos is 1-based, so index _pos-1 addresses memberItems. Hiding headItem and headBox leaves
    /// the slot's head_shadow as the visible click target.
    /// </summary>
    private void DeleteMemberFormPanel(int _pos)
    {
        if(memberHeadMap.ContainsKey(_pos))
        {
            Destroy(memberHeadMap[_pos]);
            memberHeadMap.Remove(_pos);
            memberItems[_pos-1].transform.Find("headItem").gameObject.SetActive(false);
            memberItems[_pos-1].transform.Find("headBox").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reads the slot from name part 1 and the member id from part 2. For example,
    /// "head(Clone)_3_1007" selects slot 3 and member 1007.
    /// </summary>
    public void SelectMember(GameObject go = null)
    {
        string[] ss = go.name.Split('_');
        int pos = int.Parse(ss[1]);
        select_Id = int.Parse(ss[2]);
        if (currSelectId == select_Id)
        {
            return;
        }
        currSelectId = select_Id;
        Debuger.Log("select_id:" + go.name);
        // Only the clicked slot's headBox is switched on, so exactly one slot shows the selection
        // frame.
        for (int i = 0; i < 5; i++)
        {
            if(i == pos-1)
            {
                memberItems[i].Find("headBox").gameObject.SetActive(true);
            }
            else
                memberItems[i].Find("headBox").gameObject.SetActive(false);
        }

        if (select_Id == memberid_1)
        {
            btnFormation.gameObject.SetActive(true);
            btnChangeMember.gameObject.SetActive(false);
        }
        else
        {
            btnFormation.gameObject.SetActive(false);
            btnChangeMember.gameObject.SetActive(true);
            btnChangeMember.name = "1_" + int.Parse(ss[1]) + "_" + currSelectId;
        }
        ShowPlayerInfo(select_Id);
        ShowMemberPro(select_Id);
        
        // equipCallFlags records members whose equipment is already known locally. For any other
        // member the request is sent, and the panels are drawn later by OnRecvGetMemberEquip when
        // the reply arrives.
        if (!Singleton<GsGameData>.Instance.equipCallFlags.ContainsKey(select_Id))
        {
            Singleton<GsGameData>.Instance.gamenet.SendGetMemberEquip(select_Id);
        }
        else
        {
            ShowMemberEquip(select_Id);
            showMemberSkill(select_Id);
        }

    }
    /// <summary>
    /// Silently does nothing for an id missing from memberMap. ShowPlayerInfo and ShowLianTiInfo,
    /// by contrast, index the map directly.
    /// </summary>
    public void ShowMemberPro(int id)
    {
        if (Singleton<GsGameData>.Instance.memberMap.ContainsKey(id))
        {
            zMember _member = Singleton<GsGameData>.Instance.memberMap[id];
            this.playerNameText.text = _member.nickname;
            this.defText.text = "防御:" + _member.defense;
            this.hitText.text = "命中:" + _member.hit;
            this.dodgeText.text = "闪避:" + _member.dodge;
            this.speedText.text = "速度:" + _member.speed;
            this.hpText.text = _member.hp.ToString();
            this.magicText.text = _member.mp.ToString();
            this.combatText.text = _member.combat.ToString();
            ShowLianTiInfo(id);
            // Reincarnation unlocks at level 100. Below that, the button is tinted and its
            // listener component is destroyed, which removes the click handler.
            // EventTriggerListener.Get adds a fresh listener once the level is reached.
            if (_member.level >= 100)
            {
                btnzhuansheng.image.color = new Color(1, 1, 1);
                EventTriggerListener.Get(btnzhuansheng.gameObject).onClick = OnClickZhuansheng;
            }
            else
            {
                btnzhuansheng.image.color = new Color(0, 1, 1);
                if(btnzhuansheng.GetComponent<EventTriggerListener>())
                    Destroy(btnzhuansheng.GetComponent<EventTriggerListener>());
            }
        }
    }

    /// <summary>
    /// The lianti_points indices map as 0 = strength, 1 = body method, 2 = internal work and 3 =
    /// root bone. Each bonus shows as "+n" beside its stat only when greater than zero.
    /// </summary>
    public void ShowLianTiInfo(int id)
    {
        zMember _member = Singleton<GsGameData>.Instance.memberMap[id];
        this.rootBoneText.text = "根骨:" +  _member.gengu_points;
        this.bodyMethodText.text = "身法:" +  _member.shenfa_points;
        this.internalWorkText.text = "内功:" + _member.neigong_points;
        this.strengthText.text = "力道:"+_member.lidao_points;
        if (_member.lianti_points[3] > 0)
        {
            rootBoneText.transform.Find("points").gameObject.SetActive(true);
            rootBoneText.transform.Find("points").GetComponent<Text>().text = "+" + _member.lianti_points[3];
        }
        else
        {
            rootBoneText.transform.Find("points").gameObject.SetActive(false);
        }
        if (_member.lianti_points[1] > 0)
        {
            bodyMethodText.transform.Find("points").gameObject.SetActive(true);
            bodyMethodText.transform.Find("points").GetComponent<Text>().text = "+" + _member.lianti_points[1];
        }
        else
        {
            bodyMethodText.transform.Find("points").gameObject.SetActive(false);
        }
        if (_member.lianti_points[2] > 0)
        {
            internalWorkText.transform.Find("points").gameObject.SetActive(true);
            internalWorkText.transform.Find("points").GetComponent<Text>().text = "+" + _member.lianti_points[2];
        }
        else
        {
            internalWorkText.transform.Find("points").gameObject.SetActive(false);
        }
        if (_member.lianti_points[0] > 0)
        {
            strengthText.transform.Find("points").gameObject.SetActive(true);
            strengthText.transform.Find("points").GetComponent<Text>().text = "+" + _member.lianti_points[0];
        }
        else
        {
            strengthText.transform.Find("points").gameObject.SetActive(false);
        }
    }

    //展示队形界面
    public void ShowFormation(GameObject go)
    {
        GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "formationPanel", "Prefabs/juese/formationPanel");
    }

    /// <summary>
    /// Destroys every equipment icon and empties both collections, so a following redraw starts
    /// from bare slots.
    /// </summary>
    public void ClearEquipList()
    {
        for (int i = 0; i < equipSkillList.Count; i++)
        {
            GameObject _item = equipSkillList[i];
            Destroy(_item);
        }
        equipSkillList.Clear();
        foreach (var item in equipItemMap.Values)
        {
            Destroy(item);
        }
        equipItemMap.Clear();
    }

    public void clearSkillItems()
    {
        foreach (GameObject item in skillItemMap.Values)
        {
            Destroy(item);
        }
        skillItemMap.Clear();
    }

    /// <summary>
    /// Skills are redrawn after an equipment change because a skill's weapon-type check depends on
    /// the weapon in equipment slot 1.
    /// </summary>
    public void OnUpEquip(int memberid,zEquipmentDate equipData)
    {
        AddEquipItem(memberid,equipData);
        showMemberSkill(memberid);
    }

    //脱下装备
    public void OnDownEquip(int memberid,int id,int _pos)
    {
        // The slot's "img_pos" placeholder is shown again and rewired to ChangeEquip, so the
        // emptied slot opens equipment selection when clicked.
        DeleteEquipItem(_pos);
        Transform transform = equipmentPanel.Find("item_" + _pos);
        Image img = transform.Find("img_" + _pos).GetComponent<Image>();
        img.gameObject.SetActive(true);
        EventTriggerListener.Get(img.gameObject).onClick = ChangeEquip;
        showMemberSkill(memberid);
    }

    //接收人物装备
    public void OnRecvGetMemberEquip(int id)
    {
        // Stores the id from the reply as the current selection before drawing its equipment and
        // skills.
        select_Id = id;
        ShowMemberEquip(id);
        showMemberSkill(id);
    }

    //展示人物装备界面
    public void ShowMemberEquip(int id)
    {
        ClearEquipList();
        zMember _member = Singleton<GsGameData>.Instance.memberMap[id];
        // Equipment slots run from 1 to 10 and are found by the names "item_i" and "img_i". Every
        // placeholder is wired to ChangeEquip, whether or not the slot is filled.
        for (int i = 1; i <= 10; i++)
        {
            Transform transform = equipmentPanel.Find("item_" + i);
            Image change_crad_btn = transform.Find("img_" + i).GetComponent<Image>();
            Transform img_new = transform.Find("new");

            EventTriggerListener.Get(change_crad_btn.gameObject).onClick = ChangeEquip;
            if (_member.equipMap.ContainsKey(i))
            {
                zEquipmentDate _equip = _member.equipMap[i];
                zEquipmentCfg _cfg = Singleton<GsGameData>.Instance.equipCfgMap[_equip.code];
                AddEquipItem(id, _equip);
                // A filled slot shows the "new" marker when some owned equipment for that position
                // has a higher grade. An empty slot passes grade 0, so any item for that position
                // with grade above 0 marks it.
                img_new.gameObject.SetActive(hasNewEquipment(_equip.grade, i, img_new));
            }
            else
            {
                change_crad_btn.gameObject.SetActive(true);
                img_new.gameObject.SetActive(hasNewEquipment(0, i, img_new));
            }
        }
    }
    //添加装备
    public void AddEquipItem(int memberId, zEquipmentDate _equipData)
    {
        // The slot comes from the config's pos rather than the caller's key. The icon name
        // "equip_memberId_pos" is what ShowEquipInfo parses, so it assumes config pos matches the
        // equipMap key.
        zEquipmentCfg _cfg = Singleton<GsGameData>.Instance.equipCfgMap[_equipData.code];
        Transform transform = equipmentPanel.Find("item_" + _cfg.pos);
        if (equipItemMap.ContainsKey(_cfg.pos))
        {
            Destroy(equipItemMap[_cfg.pos]);
            equipItemMap.Remove(_cfg.pos);
        }
        Transform itemTransform = equipmentPanel.Find("item_" + _cfg.pos);
        Image change_crad_btn = itemTransform.Find("img_" + _cfg.pos).GetComponent<Image>();
        // The placeholder and the "new" marker are hidden so that only the equipment icon shows in
        // the slot.
        change_crad_btn.gameObject.SetActive(false);
        itemTransform.Find("new").gameObject.SetActive(false);
        #region 装备
        GameObject _item = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        _item.transform.SetParent(transform, false);
        _item.name = "equip_" + memberId + "_" + _cfg.pos;
        GsGameItem GSitem = _item.GetComponent<GsGameItem>();
        GSitem.OnInit(GsGameItem.ICON_TYPE.EQUIP, string.Empty, _cfg.icon, _cfg.quality_id, _equipData.locked, GsGameItem.BOX_TYPE.BOX, string.Empty, false);
        EventTriggerListener.Get(_item).onClick = ShowEquipInfo;
        #endregion
        equipItemMap.Add(_cfg.pos, _item);
    }
    //卸载装备
    public void DeleteEquipItem(int id)
    {
        if (equipItemMap.ContainsKey(id))
        {
            Destroy(equipItemMap[id]);
            equipItemMap.Remove(id);
        }
    }
    /// <summary>
    /// Called from placeholders named "img_pos", so name part 1 is the equipment slot passed to the
    /// selection panel along with the selected member.
    /// </summary>
    public void ChangeEquip(GameObject go)
    {
        #region 
        Debuger.Log("ChangeEquip:" + go.name);
        string[] ss = go.name.Split('_');
        GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "equipSelectPanel", "Prefabs/Equipment/equip_select_panel");
        EquipmentSelect _equipS = gameObject.GetComponent<EquipmentSelect>();
        _equipS.OnInit(int.Parse(ss[1]), 0, select_Id);
        #endregion
    }
    //是否有新装备
    public bool hasNewEquipment(int grade,int pos,Transform img)
    {
        for (int i = 0; i < Singleton<GsGameData>.Instance.equipmentList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.equipmentList[i].pos == pos && Singleton<GsGameData>.Instance.equipmentList[i].grade > grade)
            {
                img.SetAsLastSibling();
                return true;
            }
        }
        return false;
    }

    //一键替换
    public void OnClickQuickChange(GameObject go)
    {
        Singleton<GsGameData>.Instance.gamenet.SendQuickUpEquip(select_Id);
    }

    //查看具体装备信息
    public void ShowEquipInfo(GameObject go)
    {
        // Parses names such as "equip_1005_3", giving member 1005 and equipMap key 3.
        string[] ss = go.name.Split('_');
        #region 
        Debuger.Log("ShowEquipInfo:" + go.name);
        zMember _member = Singleton<GsGameData>.Instance.memberMap[int.Parse(ss[1])];
        zEquipmentDate _equip = _member.equipMap[int.Parse(ss[2])];
        #endregion
        GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "equipmentDetailsPanel", "Prefabs/Equipment/equipment_details_panel");
        EquipmentInfo eInfo = gameObject.GetComponent<EquipmentInfo>();
        eInfo.OnInit(_equip, select_Id, false, true);
    }

    //展示人物技能
    public void showMemberSkill(int id)
    {
        zMember _member = Singleton<GsGameData>.Instance.memberMap[id];
        clearSkillItems();
        for (int i = 1; i <= 10; i++)
        {
            Transform transform = skillPanel.Find("skill_item_" + i);
            transform.Find("not").gameObject.SetActive(false);
            Transform skill_btn_transform = transform.Find("skill_0_" + i); //技能按钮
            // A slot button not yet renamed is still called "Image 1". It is renamed "skill_0_i"
            // on first use, so later Finds succeed and changeSkill reads type 0 and slot i from
            // the name.
            if (!skill_btn_transform)
            {
                skill_btn_transform = transform.Find("Image 1");
                skill_btn_transform.name = "skill_0_" + i;
            }
            Image skill_btn = skill_btn_transform.GetComponent<Image>();
            if (id == Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerid"))
            {
                EventTriggerListener.Get(skill_btn.gameObject).onClick = changeSkill;
            }
            else
            {
                EventTriggerListener.Get(skill_btn.gameObject).onClick = null;
            }
            if (_member.skillMap.ContainsKey(i))
            {
                zSkill _skill = _member.skillMap[i];
                //添加召唤兽
                if (_skill.code <= 11)
                {
                    zcSkill _zsskill = (zcSkill)_member.skillMap[i];
                    string icon_id = "ZC" + (90000 + _zsskill.code);
                    addSkillItem(_skill.code, id, 2, i, icon_id);
                    continue;
                }
                //添加激活技能
                zSkillCfg _skillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[_skill.code];
                addSkillItem(_skill.code, id, _skill.skilltype, i, _skillCfg.icon, _skillCfg.quality_id);
                // A skill with a non-zero weapon type shows the "not" marker on top unless the
                // equipment in slot 1 has the same weapon type. With nothing in slot 1, the marker
                // is always shown.
                if (_skillCfg.weapontype != 0)
                {
                    if (_member.equipMap.ContainsKey(1))
                    {
                        int weaponType = _member.equipMap[1].weapontype;
                        if (weaponType != _skillCfg.weapontype)
                        {
                            transform.Find("not").gameObject.SetActive(true);
                            transform.Find("not").SetAsLastSibling();
                        }
                        else
                        {
                            transform.Find("not").gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        transform.Find("not").gameObject.SetActive(true);
                        transform.Find("not").SetAsLastSibling();
                    }
                }
            }
            else
            {
                skill_btn.gameObject.SetActive(true);
            }
        }
    }

    public bool checkSkikCanUse()
    {
        return true;
    }

    /// <summary>
    /// 添加激活技能
    /// </summary>
    public void addSkillItem(int code, int memberId,int skillType, int pos, string icon, int rare = 1)
    {
        Transform transform = skillPanel.Find("skill_item_" + pos);
        if (skillItemMap.ContainsKey(pos))
        {
            Destroy(skillItemMap[pos]);
            skillItemMap.Remove(pos);
        }
        Image skill_btn = transform.Find("skill_0_" + pos).GetComponent<Image>();
        skill_btn.gameObject.SetActive(false);
        #region 装备
        GameObject _skillGo = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        _skillGo.transform.SetParent(transform, false);
        _skillGo.name = "skill_" + skillType+"_" + pos + "_" + memberId + "_" + code;
        GsGameItem GSskillitem = _skillGo.GetComponent<GsGameItem>();
        GSskillitem.OnInit(GsGameItem.ICON_TYPE.SKILL, string.Empty, icon, rare, 0, GsGameItem.BOX_TYPE.BOX, string.Empty, false);
        if (memberId == Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerid"))
        {
            EventTriggerListener.Get(_skillGo).onClick = changeSkill;
        }
        else
        {
            EventTriggerListener.Get(_skillGo).onClick = showSkillInfo;
        }
        #endregion
        skillItemMap.Add(pos, _skillGo);
    }

    //展示人物技能
    public void onChangeSkill()
    {
        showMemberSkill(select_Id);
    }

    //卸载战斗技能
    public void deleteSkillItem(int id)
    {
        if (skillItemMap.ContainsKey(id))
        {
            Destroy(skillItemMap[id]);
            skillItemMap.Remove(id);
        }
    }

    //查看技能
    public void showSkillInfo(GameObject go)
    {
        // Name part 1 equal to 2 marks a summoned-beast skill, and part 4 is the skill code. For
        // example, "skill_2_4_1005_3" opens info for beast code 3.
        Debuger.Log("showSkillInfo:" + go.name);
        #region
        string[] ss = go.name.Split('_');
        bool sflags = int.Parse(ss[1]) == 2?true:false;
        GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "skillInfoPanel", "Prefabs/Skill/skillInfoPanel");
        SkillInfoPanel sInfo = gameObject.GetComponent<SkillInfoPanel>();
        sInfo.onInit(sflags, int.Parse( ss[4]));
        #endregion
    }

    //更换技能
    public void changeSkill(GameObject go)
    {
        // Works with both name forms. "skill_0_i" from an empty button gives type 0 and slot i,
        // while "skill_type_pos_..." from an icon gives its type and slot.
        Debuger.Log("ChangeSkill:" + go.name);
        string[] ss = go.name.Split('_');
        GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "skillSelectPanel", "Prefabs/Skill/SelectSkillPanel");
        SelectSkillPanel _skillS = gameObject.GetComponent<SelectSkillPanel>();
        _skillS.OnInit(int.Parse(ss[1]),int.Parse(ss[2]));
    }

    //打开丹药界面
    public void OnClickLunhui(GameObject go)
    {
        Debuger.Log("OnClickRinne");
        GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "danyao_panel", "Prefabs/Juese/danyao_panel");
        gameObject.GetComponent<DanyaoPanel>().OnInit(select_Id);
    }

    //打开转生界面
    public void OnClickZhuansheng(GameObject go)
    {
        Debuger.Log("OnClickZhuansheng");
        zMember _member = Singleton<GsGameData>.Instance.memberMap[select_Id];
        if (_member.reincarnation == 0)
        {
            GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "reincarn_panel", "Prefabs/Juese/reincarn_panel");
            Reincarn reincarnation = gameObject.GetComponent<Reincarn>();
            reincarnation.init(Reincarn.PageType.Lianti ,select_Id);
        }
        else if (_member.reincarnation > 0 && _member.level / 100 == _member.reincarnation)
        {
            GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "lianti_panel", "Prefabs/Juese/lianti_panel");
            Lianti lianti = gameObject.GetComponent<Lianti>();
            lianti.Init(select_Id);
        }
        else if (_member.reincarnation > 0 && _member.level / 100 > _member.reincarnation)
        {
            GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "reincarn_panel", "Prefabs/Juese/reincarn_panel");
            Reincarn reincarnation = gameObject.GetComponent<Reincarn>();
            reincarnation.init(Reincarn.PageType.Lianti, select_Id);
        }
    }
    //打开详细属性栏
    public void ShowMorePro(GameObject go)
    {
       
        GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "moreProPanel", "Prefabs/Juese/moreProPanel");
        MoreProperty moreProperty = gameObject.GetComponent<MoreProperty>();
        moreProperty.OnInit(select_Id,false);
    }
    public void ShowReincarnatedPanel(GameObject go)
    {
        Singleton<UIManager>.Instance.CreateForm(bottomPanel, "reincarn_panel", "Prefabs/Juese/reincarn_panel");
    }

    /// <summary>
    /// 点击召唤兽头像
    /// </summary>
    public void OnClickUpMember(GameObject go)
    {
        string[] ss = go.name.Split('_');
        GameObject gameObject = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "changePanel", "Prefabs/Juese/change_panel");
        ChangeMember _change = gameObject.GetComponent<ChangeMember>();

        if (ss[0] == "headshadow")
        {
            _change.OnInit(0, int.Parse(ss[1]), 0);
            _change.OnClickDown += OnMemberDown;
            _change.OnClickUp += OnMemberUp;
        }
        else
        {
            _change.OnInit(int.Parse(ss[0]), int.Parse(ss[1]), int.Parse(ss[2]));
        }
        _change.OnClickDown += OnMemberDown;
        _change.OnClickUp += OnMemberUp;
    }
    /// <summary>
    /// 召唤兽上阵
    /// </summary>
    public void OnMemberUp(int _id, int _pos)
    {
        AddMemberToPanel(_id,_pos);
    }
    /// <summary>
    /// 召唤兽下阵
    /// </summary>
    public void OnMemberDown(int _id, int _pos)
    {
        DeleteMemberFormPanel(_pos);
    }

    /// <summary>
    /// 切换装备锁定图标
    /// </summary>
    public void unLcokEuipment(int pos)
    {
        GameObject go = equipItemMap[pos];
        Image img = go.transform.Find("iconLock").GetComponent<Image>();
        if(img.gameObject.activeInHierarchy)
        {
            img.gameObject.SetActive(false);
        }
        else
        {
            img.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys the equipment icons and then asks Unity to unload assets that nothing references
    /// any more, including prefab resources loaded for this form.
    /// </summary>
    public override void OnDestory()
    {
        ClearEquipList();
        Resources.UnloadUnusedAssets();
    }
}
