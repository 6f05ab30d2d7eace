/*
 * Lets the player pick a skill for one slot. OnInit builds a weapon-type filter menu, shows the
 * skill held in slot _curPos in the top card, and fills a scrolling list with icons of unused
 * skills, filtered by the type remembered in GsGameData.filterType. Clicking an icon previews that
 * skill in the card through updateSkillByCode and turns the action button into equip; the button
 * sends a change request through gamenet, and onRecvChangeSkill then rebuilds both list and card.
 * Filter clicks slide the sort panel with a DOTween move and apply the new filter only when the
 * tween completes. skillItemMap and sortItems keep the spawned objects so they can be destroyed on
 * refilter or teardown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using System.Linq;

public class SelectSkillPanel : GsUIForm
{
    /// <summary>
    /// Values are bit flags (1 &lt;&lt; 0, 1 &lt;&lt; 1), so states can be OR-combined.
    /// </summary>
    public enum SKILL_STATE
    {
        NONE = 0,
        WEARING = 1 << 0,
        UNWEAR = 1 << 1,
    };

    private RectTransform scrollPanel;
    private Button btnClose;
    private Button btnSort;
    private Button btnChangeSkill;
    private Transform currentSkillItem;
    private Transform skillItemPanel;
    private RectTransform sortItemPanel;

    /// <summary>
    /// True while the sort panel is open; every showSortPanel call flips it.
    /// </summary>
    private bool isSortShow = false;
    private float sortPanelHeight = 0;
    /// <summary>
    /// Slot being edited; onChangeSkill derives both the sent position and the max count from it.
    /// </summary>
    private int _curPos = 0;
    /// <summary>
    /// Id and code of the skill shown in the card, sent by onChangeSkill.
    /// </summary>
    private int _curId = 0;
    private int _lastCode = 0;
    private int _curCode = 0;
    /// <summary>
    /// Filter currently listed, with -1 meaning all types; the guard in addSkillIconByType compares
    /// against it.
    /// </summary>
    private int _curSort = -1;
    /// <summary>
    /// 0 means empty slot, 1 a skill from skillData and skillCfgMap_1, 2 a zcSkill; it selects the
    /// lookups in addCurrentSkillItem and is sent with the change request.
    /// </summary>
    private int _skillType = 0;
    /// <summary>
    /// True when the card shows the equipped skill, which makes the button unequip.
    /// </summary>
    private bool _isWear = false;
    /// <summary>
    /// Spawned list icons keyed by skill config code, so deleteSkillItem and clearSkillIcon can
    /// find them.
    /// </summary>
    private Dictionary<int, GameObject> skillItemMap = null;
    private Dictionary<int, GameObject> sortItems = null;
    public override void Awake()
    {
        // Awake only caches children and wires buttons; OnInit depends on these references.
        this.myParentPanel = transform;
        currentSkillItem = myParentPanel.Find("top/skill_item_panel/skill_item");
        skillItemPanel = myParentPanel.Find("scrollView/content");
        scrollPanel = myParentPanel.Find("bottomMask").GetComponent<RectTransform>();
        sortItemPanel = myParentPanel.Find("bottomMask/movePanel") as RectTransform;

        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        // The name ends in -2, which showSortPanel parses as open or close without changing the
        // filter.
        btnSort = myParentPanel.Find("sort_-2").GetComponent<Button>();
        btnChangeSkill = currentSkillItem.Find("btn_uload").GetComponent<Button>();

        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
        EventTriggerListener.Get(btnSort.gameObject).onClick = showSortPanel;
    }

    public void OnInit(int skillType, int pos)
    {
        // Both maps are created here, so OnInit must run before any list or sort method.
        skillItemMap = new Dictionary<int, GameObject>();
        sortItems = new Dictionary<int, GameObject>();
        _skillType = skillType;
        _curPos = pos;

        // Parks the sort panel below y 0, which showSortPanel uses as its open position.
        sortItemPanel.localPosition = new Vector3(sortItemPanel.localPosition.x, -1920);
        //add 种类下列表
        for (int i = 0; i < Singleton<Config>.Instance.WEAPONTYPE.Count(); ++i)
        {
            addSortItem(i, Singleton<Config>.Instance.WEAPONTYPE[i]);
        }
        // Id -1 is the catch-all entry; addSkillIconByType routes -1 to addAllSkillIcon.
        addSortItem(-1, "全部");
        
        addCurrentSkillItem();

        // Restores the filter stored by the last addSkillIconByType call.
        if (Singleton<GsGameData>.Instance.filterType >= 0)
        {//筛选
            addSkillIconByType(Singleton<GsGameData>.Instance.filterType);
        }
        else
        {//全部
            addAllSkillIcon(); 
        }
    }

    public void addAllSkillIcon()
    {
        // Unused skills sorted by quality descending, then weapon type ascending; two quality-3
        // skills of types 2 and 0 list type 0 first.
        var ds = Singleton<GsGameData>.Instance.skillData.Where((skillMap) =>
        {
            return skillMap.Value.used == false;
        }).OrderByDescending(skillMap => skillMap.Value.quality).ThenBy(skillMap=>skillMap.Value.weapontype);

        foreach (var skillkv in ds)
        {
            zSkill zskill = skillkv.Value;

            if (!zskill.used)
            {
                zSkillCfg zSkillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[zskill.code];
                // SetParent with false keeps local values, so the icon takes its place in the
                // content layout.
                GameObject skillItem = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;

                skillItem.transform.SetParent(skillItemPanel, false);

                var itemScript = skillItem.GetComponent<GsGameItem>();
                itemScript.OnInit(GsGameItem.ICON_TYPE.SKILL, "" ,zSkillCfg.icon, zSkillCfg.quality_id ,0, GsGameItem.BOX_TYPE.BOX,"");


                // Add throws if a code is already present, so listed skills must have distinct
                // codes.
                skillItemMap.Add(zSkillCfg.code, skillItem);

				// zSkillCfg is declared inside the loop, so each delegate captures its own skill;
				// updateSkillByCode looks skillData up by this code.
				EventTriggerListener.Get(skillItem).onClick = delegate(GameObject go) {
                    updateSkillByCode(zSkillCfg.code);
				};
            }
        }
    }

    public void addSkillIconByType(int sortType, bool force = false)
    {
        // Repeated clicks on the same filter do nothing; onRecvChangeSkill passes force to rebuild
        // the current filter.
        if (_curSort == sortType && !force)
            return;

        clearSkillIcon();
        // Stored in GsGameData so the next OnInit reopens on this filter.
        Singleton<GsGameData>.Instance.filterType = sortType;
        _curSort = sortType;
        if (sortType == -1)
        {
            addAllSkillIcon();
            return;
        }

        // Same build as addAllSkillIcon, but restricted to one weapon type and ordered by quality
        // only.
        var ds = Singleton<GsGameData>.Instance.skillData.Where((skillMap) =>
        {
            return skillMap.Value.weapontype ==  sortType && skillMap.Value.used == false;
        }).OrderByDescending(skillMap => skillMap.Value.quality);

        foreach (var skillkv in ds)
        {
            zSkill zskill = skillkv.Value;

            if ( !zskill.used )
            {
                zSkillCfg zSkillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[zskill.code];
                GameObject skillItem = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;

                skillItem.transform.SetParent(skillItemPanel, false);

                var itemScript = skillItem.GetComponent<GsGameItem>();
                itemScript.OnInit(GsGameItem.ICON_TYPE.SKILL, "", zSkillCfg.icon, zSkillCfg.quality_id, 0, GsGameItem.BOX_TYPE.BOX, "");


                skillItemMap.Add(zSkillCfg.code, skillItem);

                EventTriggerListener.Get(skillItem).onClick = delegate(GameObject go) {
                    updateSkillByCode(zSkillCfg.code);
                };
            }
        }
    }

    public void addSortItem(int id, string name)
    {
        GameObject sortItem = Instantiate(Resources.Load("Prefabs/Skill/SortItem")) as GameObject;
        sortItem.name = "sort_" + id;
        sortItem.transform.Find("Label").GetComponent<Text>().text = name;

        // Shares the sort button's handler; the object name "sort_" + id carries the chosen id.
        EventTriggerListener.Get(sortItem).onClick = showSortPanel;

        sortItem.transform.SetParent(sortItemPanel, false);
        sortItems.Add(id, sortItem);
    }

    public void showSortPanel(GameObject go)
    {
        // "sort_3" splits into "sort" and "3"; "sort_-1" gives "-1", since '-' is not a separator.
        string[] opt = go.name.Split('_');
        // Flipped on every click, so picking a filter also closes the panel.
        isSortShow = !isSortShow;

        float toVal = 0f;
        if (isSortShow)
        {
            // blocksRaycasts on the mask while open lets it take clicks; off when closed, clicks
            // pass through to the list.
            scrollPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
            // Opening snaps the panel to minus its own height and tweens to 0; closing tweens from
            // where it is down to minus its height.
            sortItemPanel.localPosition = new Vector3(sortItemPanel.localPosition.x, -sortItemPanel.rect.height);
            toVal = 0f;
        }
        else
        {
            scrollPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
            toVal = -sortItemPanel.rect.height;
        }

        // The -2 button leaves toggles alone; any other id turns on only the toggle with the same
        // key.
        if (int.Parse(opt[1]) != -2)
        {
            foreach (var sortItem in sortItems)
            {
         	    sortItem.Value.GetComponent<Toggle>().isOn = int.Parse(opt[1]) == sortItem.Key;
            }
        }

        // The filter is applied in OnComplete after the 0.5 s slide, so the list rebuilds only
        // once the move finishes.
        sortItemPanel.DOLocalMoveY(toVal, 0.5f).SetEase(Ease.OutCubic).OnComplete(delegate{
            OnComplete(int.Parse(opt[1]));
        });
    }

    private void OnComplete(int sortType)
    {
        
        Debuger.Log("sortType" + sortType);
        if(sortType == -2)
            return;

        // A repeated id is a no-op because of the _curSort guard.
        addSkillIconByType(sortType);
    }

    public void addCurrentSkillItem()
    {
        // The Text child is shown only when the card holds the equipped skill, and hidden for
        // previews.
        Transform textTransform = currentSkillItem.transform.Find("Text");
        textTransform.gameObject.SetActive(false);

        // An empty slot hides the whole card and leaves the button in equip mode.
        if (_skillType == 0)
        {
            _isWear = false;
            currentSkillItem.gameObject.SetActive(false);
            return;
        }

        _isWear = true;
        // Current player found in memberMap through the "playerid" game property.
        zMember zmember = Singleton<GsGameData>.Instance.memberMap[Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerid")];

        if (_skillType == 1)
        { 
            zSkill skill = zmember.skillMap[_curPos];
            zSkillCfg zSkillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[skill.code];
            _curId = skill.id;
            _curCode = skill.code;
            UpdateSkillInfo(zSkillCfg.name, zSkillCfg.desc, zSkillCfg.mp, zSkillCfg.mppercent, zSkillCfg.attack_range, zSkillCfg.attack_num, zSkillCfg.icon, zSkillCfg.quality_id, zSkillCfg.weapontype);
        }
        else if (_skillType == 2)
        {
            // For type 2 the same slot entry is cast to zcSkill, which supplies its own name and
            // buff list.
            zcSkill skill = (zcSkill)zmember.skillMap[_curPos];
            _curId = skill.id;
            _curCode = skill.code;
            int mp = 0;
            double mppercent = 0;
            string str = getBuffDescription(skill.skills, ref mp, ref mppercent);
            // Icon key is "ZC" plus 90000 + code, e.g. code 3 gives "ZC90003"; rarity 1 and weapon
            // type index 0 are fixed.
            UpdateSkillInfo(skill.name, str, mp, mppercent, skill.attack_range, skill.attack_num, "ZC" + (90000 + skill.code), 1, 0);
        }

        textTransform.gameObject.SetActive(true);

        updateBtn(true);
    }

    public void updateSkillByCode(int code)
    {
        // Codes above 11 come from skillData, others from zcSkillData; _skillType is set to match
        // so onChangeSkill sends the right type.
        if (code > 11)
        {
            zSkill skill = Singleton<GsGameData>.Instance.skillData[code];
            zSkillCfg zSkillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[skill.code];
            _curId = skill.id;
            _curCode = skill.code;

            _skillType = 1;

            UpdateSkillInfo(zSkillCfg.name, zSkillCfg.desc, zSkillCfg.mp, zSkillCfg.mppercent, zSkillCfg.attack_range, zSkillCfg.attack_num, zSkillCfg.icon, zSkillCfg.quality_id, zSkillCfg.weapontype);
        }
        else
        {
            int mp = 0;
            double mppercent = 0;
            zcSkill zc = Singleton<GsGameData>.Instance.zcSkillData[code];
            _curId = zc.id;
            _curCode = zc.code;

            _skillType = 2;

            string desc = getBuffDescription(zc.skills,ref mp, ref mppercent);
            UpdateSkillInfo(zc.name, desc, mp, mppercent, zc.attack_range, zc.attack_num, "ZC" + (90000 + zc.code), 1, 0);
        }

        // A preview hides the Text child and puts the button in equip mode.
        currentSkillItem.transform.Find("Text").gameObject.SetActive(false);
        updateBtn(false);
    }

    public void UpdateSkillInfo(string name, string info, int mp, double mppercent, int range, int target, string icon, int rare,int weaponType )
    {
        currentSkillItem.gameObject.SetActive(true);

        Transform skillIcon = currentSkillItem.transform.Find("skill_icon_panel/IconItem");
        GsGameItem itemScript = skillIcon.GetComponent<GsGameItem>();
        itemScript.OnInit(GsGameItem.ICON_TYPE.SKILL,"", icon, rare, 0, GsGameItem.BOX_TYPE.BOX,"");

        Text skillName = currentSkillItem.transform.Find("equip_name").GetComponent<Text>();
        // Rarity is 1-based: rare 1 reads GAME_COLOR[0]; rare 0 would index -1.
        skillName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[rare - 1] + ">" + name + "</color>";
        Text skillInfo = currentSkillItem.transform.Find("Scroll View/skill_info").GetComponent<Text>();
        skillInfo.text = "【" + Singleton<Config>.Instance.WEAPONTYPE[weaponType] + "】" + info + "【范围:" + range + "】【目标数:" + target + "】";
        Text skillInfo1 = currentSkillItem.transform.Find("skill_info 1").GetComponent<Text>();
        // mppercent is a fraction; 0.15 prints as 15%.
        skillInfo1.text = "消耗内力:" + mp + "+当前内力" + mppercent * 100 + "%";
    }

    private void updateBtn(bool isWear)
    {
        _isWear = isWear;
        Image go = btnChangeSkill.GetComponent<Image>();

		// Sprite 0 is the unequip look, 1 the equip look, so SkillItem.btnSprites needs at least
		// two entries.
		int id = isWear?0:1;
		go.sprite = this.currentSkillItem.GetComponent<SkillItem>().btnSprites[id];
        Text btn = btnChangeSkill.transform.FindChild("Text").GetComponent<Text>();
        btn.text = isWear ? "卸下" : "穿戴";

        // Assignment replaces the previous handler, so repeated calls do not stack clicks.
        EventTriggerListener.Get(btnChangeSkill.gameObject).onClick = onChangeSkill;
    }

    public void onChangeSkill(GameObject go)
    {
        // Slots up to 5 send themselves with max count 1; slot 7 sends position 2 with max count
        // 2.
        int skillMaxCount = _curPos <= 5 ? 1 : 2;
        int pos = _curPos <= 5 ? _curPos : _curPos - 5;
        if (_isWear)
        {
            // Position 0 is sent whenever the card shows the equipped skill.
            pos = 0;
        }
        Singleton<GsGameData>.Instance.gamenet.SendChangeSkillPos(_curId, pos, _skillType, skillMaxCount, _curCode);
    }

    public void onRecvChangeSkill()
    {
        // After unequipping the slot is empty, so addCurrentSkillItem hides the card.
        if (_isWear)
        {
            _skillType = 0;
        }
        _isWear = !_isWear;
        // Forced rebuild, since the change alters which skills count as unused; the filter stays
        // the same.
        addSkillIconByType(_curSort, true);
        // Re-reads the slot from memberMap; its updateBtn call or empty-slot branch sets _isWear
        // again.
        addCurrentSkillItem();
    }

    public void clearSkillIcon()
    {
        // Destroys every icon but keeps the map for reuse.
        foreach (var item in skillItemMap.Values)
        {
            Destroy(item);
        }
        skillItemMap.Clear();        
    }

    public void deleteSkillItem(int skillCode)
    {
        // Unknown codes are ignored.
        if (skillItemMap.ContainsKey(skillCode))
        {
            Destroy(skillItemMap[skillCode]);
            skillItemMap.Remove(skillCode);
        }
    }

    private string getBuffDescription(string[] skills, ref int mp, ref double mppercent)
    {
        // Every description starts with the same base line, even when skills is empty.
        string buffStr = "自身攻击100%伤害\n";
        foreach (string skillbuff in skills)
        {
            // Each entry is "wuxueCode_multiplier".
            string[] param = skillbuff.Split('_');

            int wxCode = int.Parse(param[0]);
            // Codes missing from wuxueCfgMap add neither text nor cost.
            if (Singleton<GsGameData>.Instance.wuxueCfgMap.ContainsKey(wxCode))
            {
                zWuxue wxCfg = Singleton<GsGameData>.Instance.wuxueCfgMap[wxCode];
                string sdesc = wxCfg.descript;
                // Matches placeholders like "{ dmg = 5 }"; group 1 captures the digits.
                System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(@"\{\s*\w+\s*=\s*(\d+)\s*\}");
                if (rg.IsMatch(wxCfg.descript))
                {
                    System.Text.RegularExpressions.MatchCollection mc = rg.Matches(wxCfg.descript);
                    foreach (System.Text.RegularExpressions.Match m in mc)
                    {
                        var num = m.Groups[1].Value;
                        // Each placeholder becomes its number times the multiplier: entry "101_3"
                        // turns "{dmg=5}" into "15"; Replace also hits any identical placeholder.
                        sdesc = sdesc.Replace(m.Value, ((int.Parse(num) * int.Parse(param[1])) ).ToString());
                    }
                }

                // Costs accumulate into the caller's ref values, which callers start at 0.
                mp += wxCfg.mp;
                mppercent += wxCfg.mppercent;

                buffStr += sdesc + "\n";
            }
        }

        return buffStr;
    }

    public override void OnDestory()
    {
        // Maps are nulled after destruction, so OnInit must run again before the panel is reused.
        foreach (var item in sortItems.Values)
        {
            Destroy(item);
        }
        sortItems.Clear();
        sortItems = null;

        foreach (var item in skillItemMap.Values)
        {
            Destroy(item);
        }
        skillItemMap.Clear();
        skillItemMap = null;
    }
};
