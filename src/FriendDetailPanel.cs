/*
 * Shows a read-only view of another player's team members. It has a row of up to five head icons,
 * and below them the selected member's attributes, body-training badges, equipment slots and skill
 * slots. Awake caches every Text and panel by its hierarchy path, so it must run before onInit.
 * onInit then builds the member table and head icons and renders the member in slot 0. Tapping a
 * head (SelectMember) or an icon routes back through the same member table, using indexes and
 * codes parsed from the tapped GameObject's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

public class FriendDetailPanel : GsUIForm {
    int uid;
    /// <summary>
    /// Keyed by place minus one, so place 1 maps to 0 and the row slots ProMember_0..4 line up with
    /// the keys.
    /// </summary>
    Dictionary<int, zMember> members;

    UnityEngine.UI.Button btnClose;

    // UI
    private RectTransform	scrollView;
    private RectTransform	scrollContent;

    Text hpText;
    Text magicText;

    Text playerNameText;
    Text combatText;

    Text rootBoneText;
    Text defText;

    Text bodyMethodText;
    Text internalWorkText;

    Text strengthText;
    Text hitText;

    Text dodgeText;
    Text speedText;

    Text reincarnationText;

    Button btnMorePro;

    // Equip
    private Transform equipmentPanel;
    private Transform skillPanel;

    // select
    private Image selecImg;
    private float select_x;
    private int select_Idx;
    /// <summary>
    /// Starts at -1 so the first tap on any head counts as a new selection.
    /// </summary>
    private int currSelectId = -1;

    /// <summary>
    /// Head icons per slot index, plus the equip and skill icons currently instantiated per slot
    /// position. The clear methods empty the equip and skill maps before each re-render.
    /// </summary>
    Dictionary<int, GameObject> memberHeadMap;
    Dictionary<int, GameObject> equipItemMap;
    Dictionary<int, GameObject> skillItemMap;


    public FriendDetailPanel() {
    }

    /// <summary>
    /// Dictionary.Add throws if two members share a place. Only places 1 to 5 get a head icon, but
    /// members at other places are still stored. The closing showMemberPro(0) throws
    /// KeyNotFoundException unless some member has place 1.
    /// </summary>
    public void onInit(int _uid, List<zMember> _members) {
        uid = _uid;
        members = new Dictionary<int, zMember>();
        for (int i = 0; i < _members.Count; i++) {
            zMember member = _members[i];
            members.Add(_members[i].place - 1, _members[i]);
            if (member.place >= 1 && member.place <= 5) {
                addMemberToPanel(member.place - 1);
            }
        }
        showMemberPro(0);
    }
    /// <summary>
    /// The paths below must match the prefab hierarchy exactly, or Find returns null and
    /// GetComponent throws. Both button clicks go through EventTriggerListener, not Button.onClick.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        myParentPanel = this.transform;

        memberHeadMap = new Dictionary<int, GameObject>();

        equipItemMap = new Dictionary<int, GameObject>();
        skillItemMap = new Dictionary<int, GameObject>();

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
        EventTriggerListener.Get(btnMorePro.gameObject).onClick = showMorePro;

        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
    }

    /// <summary>
    /// Add上场弟子Head
    /// </summary>
    /// <param name="idx"></param>
    private void addMemberToPanel(int idx) {
        // Returns quietly for a slot with no member, leaving that row position empty.
        if (!members.ContainsKey(idx)) { return; }
        zMember member = members[idx];

        GameObject headItem = Instantiate(Resources.Load("Prefabs/head")) as GameObject;
        headItem.GetComponent<sHeadIcon>().SetHeadImg(member.mHead, false);

        myParentPanel.Find("playerPanel/ProMember_" + idx + "/headItem").gameObject.SetActive(true);
        headItem.transform.SetParent(myParentPanel.Find("playerPanel/ProMember_" + idx + "/headItem"), false);
        // Unity names the clone after the prefab plus "(Clone)", so the name becomes like
        // "head(Clone)_2". SelectMember reads the number after the first underscore, which
        // requires the prefab name itself to have none.
        headItem.name = headItem.name + "_" + (member.place - 1);

        EventTriggerListener.Get(headItem).onClick = SelectMember;
        headItem.GetComponent<sHeadIcon>().SetLv(member.level);
        headItem.GetComponent<sHeadIcon>().setHeadBg(member.life);

        // Add throws on a repeated idx, but idx comes from the members keys and cannot repeat.
        memberHeadMap.Add(idx, headItem);
    }

    /// <summary>
    /// 确认选中弟子
    /// </summary>
    /// <param name="go"></param>
    public void SelectMember(GameObject go = null) {
        // The equipment request is sent on every tap, even when the tapped member is already
        // selected. Only the highlight and the re-render are skipped for a repeat tap.
        string[] ss = go.name.Split('_');
        select_Idx = int.Parse(ss[1]);

         // 请求弟子装备
        Singleton<GsGameData>.Instance.gamenet.SendGetMemberEquip(members[select_Idx].id);

        // currSelectId starts at -1 while no headBox is lit, so the first tap on any member
        // highlights it.
        if (currSelectId == select_Idx){ return; }    
        currSelectId = select_Idx;
        // Turns off the highlight box in all five row slots before lighting only the chosen one.
        for (int i = 0; i < 5; i++) {
            myParentPanel.Find("playerPanel/ProMember_" + i + "/headBox").gameObject.SetActive(false);
        }
        myParentPanel.Find("playerPanel/ProMember_" + currSelectId + "/headBox").gameObject.SetActive(true);
        Debuger.Log("select_id:" + select_Idx);
        showMemberPro(select_Idx);
    }

    public void showMorePro(GameObject go) {
        // Stops a second moreProPanel from opening while one is already registered with the
        // UIManager.
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("moreProPanel")) { return; }

        GameObject ogj = Singleton<UIManager>.Instance.CreateForm(myParentPanel, "moreProPanel", "Prefabs/Juese/moreProPanel");
        MoreProperty moreProPanel = ogj.GetComponent<MoreProperty>();
        // select_Idx is 0 until the first tap, so before any selection this shows the member at
        // place 1.
        moreProPanel.initByMember(members[select_Idx]);
    }

    /// <summary>
    /// Re-renders whichever member was last tapped, or slot 0 if none was, from the data currently
    /// in members.
    /// </summary>
    public void ShowFriendMember() {
        showMemberPro(select_Idx);
    }

    /// 显示门派弟子属性
    public void showMemberPro(int idx) {
        // The indexer throws for a missing key. The null check below only catches a null value
        // stored in the table.
        zMember member = members[idx];
        if (member != null) {
            playerNameText.text = member.nickname;

            rootBoneText.text = "根骨:" + member.gengu_points.ToString();
            bodyMethodText.text = "身法:" + member.shenfa_points.ToString();
            internalWorkText.text = "内功:" + member.neigong_points.ToString();
            strengthText.text = "力道:" + member.lidao_points.ToString();

            defText.text = "防御:" + member.defense.ToString();
            hitText.text = "命中:" + member.hit.ToString();
            dodgeText.text = "闪避:" + member.dodge.ToString();
            speedText.text = "速度:" + member.speed.ToString();

            hpText.text = member.hp.ToString();
            magicText.text = member.mp.ToString();
            combatText.text = member.combat.ToString();

            // Order is body-training badges, then equipment, then skills. Each step re-reads
            // members[idx] on its own.
            ShowLianTiInfo(idx);

            showMemberEquip(idx);
            showMemberSkill(idx);
        }
    }

    // 显示炼体信息
    public void ShowLianTiInfo(int idx) {
        zMember member = members[idx];

        if (member.lianti_points[3] > 0) {
            rootBoneText.transform.Find("points").gameObject.SetActive(true);
            rootBoneText.transform.Find("points/text").GetComponent<Text>().text = member.lianti_points[3].ToString();
        }
        else {
            rootBoneText.transform.Find("points").gameObject.SetActive(false);
        }

        if (member.lianti_points[1] > 0) {
            bodyMethodText.transform.Find("points").gameObject.SetActive(true);
            bodyMethodText.transform.Find("points/text").GetComponent<Text>().text = member.lianti_points[1].ToString();
        }
        else {
            bodyMethodText.transform.Find("points").gameObject.SetActive(false);
        }

        if (member.lianti_points[2] > 0) {
            internalWorkText.transform.Find("points").gameObject.SetActive(true);
            internalWorkText.transform.Find("points/text").GetComponent<Text>().text = member.lianti_points[2].ToString();
        }
        else {
            internalWorkText.transform.Find("points").gameObject.SetActive(false);
        }

        if (member.lianti_points[0] > 0) {
            strengthText.transform.Find("points").gameObject.SetActive(true);
            strengthText.transform.Find("points/text").GetComponent<Text>().text = member.lianti_points[0].ToString();
        }
        else {
            strengthText.transform.Find("points").gameObject.SetActive(false);
        }
    }

    /// 显示弟子装备
    public void showMemberEquip(int id) {
        // All old icons are destroyed first. Slots 1 to 10 are then walked: a filled slot gets an
        // icon, and an empty slot shows its placeholder again, which addEquipItem may have hidden
        // for an earlier member.
        clearEquipList();
        zMember member = members[id];
        for (int i = 1; i <= 10; i++) {
            Transform item = equipmentPanel.Find("item_" + i);
            Image iconBg = item.Find("img_" + i).GetComponent<Image>();

            if (member.equipMap.ContainsKey(i)) {
                zEquipmentDate _equipData = member.equipMap[i];
                // The icon is placed by the config's pos, not by the loop index i.
                addEquipItem(id, _equipData);
            } else {
                iconBg.gameObject.SetActive(true);
            }
        }
    }

    public void addEquipItem(int idx, zEquipmentDate _equipData) {
        // Throws KeyNotFoundException if the equipment code has no entry in equipCfgMap.
        zEquipmentCfg cfg = Singleton<GsGameData>.Instance.equipCfgMap[_equipData.code];
        Transform item = equipmentPanel.Find("item_" + cfg.pos);
        // Replaces an icon already in this position so equipItemMap.Add below cannot hit a
        // duplicate key.
        if (equipItemMap.ContainsKey(cfg.pos)) {
            GameObject.Destroy(equipItemMap[cfg.pos]);
            equipItemMap.Remove(cfg.pos);
        }

        Transform item1 = equipmentPanel.Find("item_" + cfg.pos);
        Image iconBg = item1.Find("img_" + cfg.pos).GetComponent<Image>();
        iconBg.gameObject.SetActive(false);

        GameObject equip = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        equip.transform.SetParent(item, false);
        // Name format equip_<memberIdx>_<pos>. ShowEquipInfo reads part 1 as the members key and
        // part 2 as the equipMap key.
        equip.name = "equip_" + idx + "_" + cfg.pos;

        GsGameItem item_i = equip.GetComponent<GsGameItem>();
        item_i.OnInit(GsGameItem.ICON_TYPE.EQUIP, string.Empty, cfg.icon, cfg.quality_id, _equipData.locked, GsGameItem.BOX_TYPE.BOX, string.Empty, false);
        equipItemMap.Add(cfg.pos, equip);

        EventTriggerListener.Get(equip).onClick = ShowEquipInfo;
    }

    /// 显示弟子技能
    public void showMemberSkill(int id) {
        // Same flow as showMemberEquip, over skill slots 1 to 10.
        zMember member = members[id];
        clearSkillItems();
        for (int i = 1; i <= 10; i++) {
            Transform item = skillPanel.Find("skill_item_" + i);
            Transform icon0 = item.Find("skill_0_" + i);
            // The placeholder may still carry its prefab name "Image 1". It is renamed once to
            // skill_0_<i> so that this loop and addSkillItem can find it by that name afterwards.
            if (!icon0){
                icon0 = item.Find("Image 1");
                icon0.name = "skill_0_" + i;
            }
            Image iconBg = icon0.GetComponent<Image>();
            if (member.skillMap.ContainsKey(i)) {
                zSkill skillMember = member.skillMap[i];
                // Type 2 builds its icon name from the code instead of the skill config, and keeps
                // the default rarity of 1. For example, code 15 gives "ZC90015".
                if (skillMember.skilltype == 2) {
                    string huna_Url = "ZC" + (90000 + skillMember.code) + "";
                    addSkillItem(skillMember.code, id, skillMember.skilltype, i, huna_Url);
                }
                else { 
                    // Other skill types need an entry in skillCfgMap_1 for the code, or the lookup
                    // throws.
                    zSkillCfg skillcfg = Singleton<GsGameData>.Instance.skillCfgMap_1[skillMember.code];
                    addSkillItem(skillMember.code, id, skillMember.skilltype, i, skillcfg.icon, skillcfg.quality_id);
                }
            } else {
                iconBg.gameObject.SetActive(true);
            }
        }
    }

    public void addSkillItem(int code, int idx, int skillType, int pos, string icon, int rare = 1) {
        Transform item = skillPanel.Find("skill_item_" + pos);
        if (skillItemMap.ContainsKey(pos)) {
            GameObject.Destroy(skillItemMap[pos]);
            skillItemMap.Remove(pos);
        }

        Image iconBg = item.Find("skill_0_" + pos).GetComponent<Image>();
        iconBg.gameObject.SetActive(false);

        GameObject equip = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        equip.transform.SetParent(item, false);
        // Immediately overwritten by the next line. Only the five-part name is kept.
        equip.name = "skill_" + skillType + "_" + pos + "_" + idx;
        // Name format skill_<type>_<pos>_<memberIdx>_<code>. For example, type 2, pos 3, member 0
        // and code 15 give "skill_2_3_0_15", which showSkillInfo reads as Huna true with code 15.
        equip.name = "skill_" + skillType + "_" + pos + "_" + idx + "_" + code;

        GsGameItem item_i = equip.GetComponent<GsGameItem>();
        item_i.OnInit(GsGameItem.ICON_TYPE.SKILL, string.Empty, icon, rare, 0, GsGameItem.BOX_TYPE.BOX, string.Empty, false);
        EventTriggerListener.Get(equip).onClick = showSkillInfo;
        skillItemMap.Add(pos, equip);
    }

    /// 显见装备信息
    public void ShowEquipInfo(GameObject go) {
        // Relies on the equip_<memberIdx>_<pos> name set in addEquipItem. Any other name makes
        // int.Parse or the dictionary lookups throw.
        string[] ss = go.name.Split('_');
        // The detail panel is parented to the scene object named bottomCanvas, not to this panel.
        // If that object is missing, .transform throws.
        Transform tf = GameObject.Find("bottomCanvas").transform;

        zMember memeber = members[int.Parse(ss[1])];
        zEquipmentDate equipDate = memeber.equipMap[int.Parse(ss[2])];
        GameObject go1 = Singleton<UIManager>.Instance.CreateForm(tf, "equipmentDetailsPanel", "Prefabs/Equipment/equipment_details_panel");
        EquipmentInfo info = go1.GetComponent<EquipmentInfo>();
        info.OnInit(equipDate, 0, true, false);
    }

    /// 显示技能
    public void showSkillInfo(GameObject go) {
        Debuger.Log("showSkillInfo:" + go.name);

        string[] ss = go.name.Split('_');
        // Part 1 of the name is the skill type, and only type 2 is treated as Huna. Part 4 is the
        // skill code, used in the init call below.
        bool isHuna = int.Parse(ss[1]) == 2;
        Transform tf = GameObject.Find("bottomCanvas").transform;

        GameObject skillGo = Singleton<UIManager>.Instance.CreateForm(tf, "skillInfoPanel", "Prefabs/Skill/skillInfoPanel");
        SkillInfoPanel info = skillGo.GetComponent<SkillInfoPanel>();

        info.onInit(isHuna, int.Parse(ss[4]));
    }

    // 清除装备
    public void clearEquipList() {
        // Destroy removes the objects at the end of the frame. The map is cleared right away so
        // the add methods can reuse the same positions.
        foreach (GameObject go in equipItemMap.Values) {
            GameObject.Destroy(go);
        }
        equipItemMap.Clear();
    }

    // 清除技能
    public void clearSkillItems() {
        // Same pattern as clearEquipList, applied to skill icons.
        foreach (GameObject go in skillItemMap.Values) {
            GameObject.Destroy(go);
        }
        skillItemMap.Clear();
    }
}
