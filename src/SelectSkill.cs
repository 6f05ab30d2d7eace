/*
 * Runs a skill selection panel. The top slot shows the skill now in one position, and a scroll
 * list below shows every unused skill from skillData, highest quality first. OnInit stores the
 * slot type and position, builds the top item and starts a coroutine that fills the list one item
 * per frame. Each wear or unload button carries its request in its own name, which onChangeSkill
 * parses and sends. onRecvChangeSkill applies the reply to the player's skillMap and rebuilds both
 * areas, using skillType and lastCode, which addCurSkillItem resets.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using Assets.Scripts.Game.Framework;

/// <summary>
/// 选择武学/战斗武学
/// 
/// 描述：	选择武学/战斗武学界面包含：已装备&未装备
///              1、进入界面时调用OnInit
///              2、选择技能时调用onChangeSkill
///              3、收到装备技能消息后调用onRecvChangeSkill
/// </summary>

public class SelectSkill : GsUIForm
{
    /// <summary>
    /// The numeric values index SkillItem.btnSprites; this code only picks the UNWEAR sprite.
    /// </summary>
    public enum SKILL_STATE : int
    {
        WEARING = 0,    // 穿戴态
        UNWEAR = 1,     // 未穿戴态
        UNGET = 2,      // 未获得态
    }


    private Transform parentPanel;
    private Button btnClose;
    private Transform curPanel;
    private Transform skillItemPanel;
    private GameObject curSkill;
    private int lastCode;

    private int curPos;              // 当前武学位置:1-5武学;6-11战斗武学
    private int skillType;           // 0未装备;1当前装备武学;2当前战斗武学
    /// <summary>
    /// Keyed by skill code, so a refresh can find and destroy the list item it built earlier for
    /// the same skill. It is created in OnInit, so deleteSkillItem and OnDestory rely on OnInit
    /// having run.
    /// </summary>
    private Dictionary<int, GameObject> skillItemMap;

	public SelectSkill () {}

    public override void Awake()
    {
        // 找到父对象
        myParentPanel = transform;
        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;

        curPanel = myParentPanel.Find("top/skill_item_panel");
        skillItemPanel = myParentPanel.Find("bottom/scrollView/content");
    }

    // 进入界面初始化
    public void OnInit(int _skillType, int _pos)
    {
        // Each entry starts with a new map.
        skillItemMap = new Dictionary<int, GameObject>();
        skillType = _skillType;
        curPos = _pos;

        addCurSkillItem();
        // The list is filled over several frames, while the top item appears at once.
        StartCoroutine(addAllSkillItem());
    }

    // 选择技能
    public void onChangeSkill(GameObject go)
    {
        Debuger.Log(go.name);
        // A name such as "btnDown_105_3_1_1_2012" gives skillId 105, cmd 3, newSkillType 1, pos 1
        // and code 2012. param[0] is the prefix and is ignored. A name with too few parts or with
        // non-numeric parts makes int.Parse or the index throw.
        var param = go.name.Split('_');
        int skillId = int.Parse(param[1]);        // 技能唯一ID
        int cmd = int.Parse(param[2]);            // 0-卸下;其他-装备位置
        int newSkillType = int.Parse(param[3]);	  // 1:当前装备武学列表;2:当前战斗武学列表
        int pos = int.Parse(param[4]);			  // 1-武学;2-战斗武学
        int code = int.Parse(param[5]);			  // 武学编码
        Singleton<GsGameData>.Instance.gamenet.SendChangeSkillPos(skillId, cmd, newSkillType, pos, code);
        // skillType and lastCode are set before the server replies, so onRecvChangeSkill and
        // addCurSkillItem read the requested action and skill. A skillType of 0 means unload, and
        // after an unload the top item stays empty.
        skillType = cmd == 0 ? 0 : newSkillType;
        lastCode = code;
    }

    // 获得技能
    public void onRecvChangeSkill()
    {
        zMember mySelf = Singleton<GsGameData>.Instance.memberMap[0];
        // lastCode selects the table: codes above 12 are read from skillData, and 12 or below from
        // zcSkillData. It holds the code of the skill the last onChangeSkill named.
        zSkill skill = lastCode > 12 ? Singleton<GsGameData>.Instance.skillData[lastCode] : Singleton<GsGameData>.Instance.zcSkillData[lastCode];
        if (this.skillType == 0) {
            skill.used = false;
            // Converts the stored places back to a skillMap key. Attack places 1-5 are used as
            // they are, and a defend place is shifted by 5, so defend_place 2 gives key 7.
            int tmpPos = skill.defend_place == 0 ? skill.attack_place : (skill.defend_place + 5);
            if (mySelf.skillMap.ContainsKey(tmpPos))
            {
                skill.attack_place = 0;
                skill.defend_place = 0;
                mySelf.skillMap.Remove(tmpPos);
            }        
        } else {
            skill.used = true;
            // Splits curPos the same way: curPos 3 gives attack_place 3, and curPos 7 gives
            // attack_place 0 and defend_place 2.
            skill.attack_place = curPos <= 5 ? curPos : 0;
            skill.defend_place = curPos > 5 ? (curPos - 5) : 0;
            // The skill already in this slot is marked unused and removed first. Without this, Add
            // below would throw on the duplicate key, and the old skill would stay flagged as used
            // and never return to the list.
            if (mySelf.skillMap.ContainsKey(curPos))
            {
                zSkill sk = mySelf.skillMap[curPos];
                sk.used = false;
                sk.attack_place = 0;
                sk.defend_place = 0;
                mySelf.skillMap.Remove(curPos);

            }
            mySelf.skillMap.Add(curPos, skill);
        }
        // Rebuilds both the top item and the list so they show the updated used flags.
        addCurSkillItem();
        StartCoroutine(addAllSkillItem());

    }

    // 顶部加载当前技能
    public void addCurSkillItem()
    {
        // lastCode is cleared along with the old item; onChangeSkill sets it to the skill that a
        // change names.
        if (curSkill != null)
        {
            Destroy(curSkill);
            curSkill = null;
            lastCode = 0;
        }
        if (skillType == 0)
        {
            return;
        }

        string desc = string.Empty;
        string longDesc = string.Empty;
        int rare = 1;

        zMember mySelf = Singleton<GsGameData>.Instance.memberMap[0];
        var skillId = 0;
        if (skillType == 1)
        {
            // Reads the equipped skill at curPos and looks up its display data in skillCfgMap_1 by
            // code. Both lookups throw if the key is missing.
            zSkill skill = mySelf.skillMap[curPos];
            zSkillCfg skillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[skill.code];
            skillId = skill.id;
            lastCode = skill.code;
            curSkill = createSkillItem(skillId, skillCfg.name, skillCfg.desc, skillCfg.mp, skillCfg.mppercent, skillCfg.attack_range, skillCfg.attack_num, skillCfg.icon, skillCfg.quality_id, skillCfg.weapontype);
        }
        else if (skillType == 2)
        {
            // Combat skills are cast to zcSkill. Their description, mp and mppercent come from
            // getBuffDescription, and the icon name is derived from the code: code 3 gives
            // "ZC90003". rare stays 1, so the name takes the first colour.
            zcSkill skill = (zcSkill)mySelf.skillMap[curPos];
            skillId = skill.id;
            lastCode = skill.code;
            int mp = 0;
            double mppercent = 0;
            var desctmp = getBuffDescription(skill.skills, ref mp, ref mppercent);
            curSkill = createSkillItem(skillId, skill.name, desctmp, mp, mppercent, skill.attack_range, skill.attack_num, "ZC" + (90000 + skill.code), rare, 0);
        }
  
   
        if (curSkill)
        {
            var containerItem = curSkill.transform;
            containerItem.SetParent(curPanel, false);

            // createSkillItem hides Text and shows Image, so the top item reverses that.
            Transform text = containerItem.transform.Find("Text");
            Transform image = containerItem.transform.Find("Image");
            text.gameObject.SetActive(true);
            image.gameObject.SetActive(false);

            Button btnEquip = containerItem.transform.Find("btn_uload").GetComponent<Button>();
            int pos = curPos <= 5 ? 1 : 2;
            // A cmd of 0 marks this button as unload. The pos part is 1 for positions 1-5 and 2
            // for 6-11.
            btnEquip.name = "btnDown_" + skillId + "_" + 0 + "_" + skillType + "_" + pos + "_" + lastCode;
            EventTriggerListener.Get(btnEquip.gameObject).onClick = onChangeSkill;

            // Cleared after drawing, so a later call draws nothing until onChangeSkill sets
            // skillType again.
            skillType = 0;
        }
    }

    // 加载背包里所有技能
    public IEnumerator addAllSkillItem()
    {
        // Sorts by quality from high to low, so better skills come first.
        var skillQurry = from skillMap in Singleton<GsGameData>.Instance.skillData orderby skillMap.Value.quality descending select skillMap;
        foreach (var skillMap in skillQurry)
        {
            zSkill skill = skillMap.Value;
            // Each skill's old list item is removed first, and a new one is built only if the
            // skill is unused. This way a skill that was just equipped drops out of the list, and
            // a skill that was just unloaded comes back.
            deleteSkillItem(skill.code);
            if (!skill.used)
            {
                zSkillCfg skillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[skill.code];
                GameObject skillItem = createSkillItem(skill.id, skillCfg.name, skillCfg.desc, skillCfg.mp, skillCfg.mppercent, skillCfg.attack_range, skillCfg.attack_num, skillCfg.icon, skillCfg.quality_id, skillCfg.weapontype);
                skillItemMap.Add(skill.code, skillItem);
                if (skillItem)
                {
                    GameObject itemContainer = skillItem;
                    itemContainer.transform.SetParent(skillItemPanel, false);
                    setupSkillItem(itemContainer, skill.id, skill.code, 1);
                }
            }
            // Waits one frame per skill, including skills that build no item.
            yield return null;
        }
        StopCoroutine(addAllSkillItem());
    }

    /// <summary>
    /// 渲染技能穿戴按钮
    /// </summary>
    /// <param name="skillItem"></param>
    /// <param name="id"></param>
    /// <param name="code"></param>
    /// <param name="type">当前技能类型 1-内功 2-战斗武学</param>
    /// <returns></returns>
    private GameObject setupSkillItem(GameObject skillItem, int id, int code, int type)
    {
        Button btnEquip = skillItem.transform.Find("btn_uload").GetComponent<Button>();
        var equipImage = skillItem.transform.Find("btn_uload").GetComponent<Image>();
        equipImage.sprite = skillItem.GetComponent<SkillItem>().btnSprites[(int)SKILL_STATE.UNWEAR];
        var equipText = btnEquip.transform.FindChild("Text").GetComponent<Text>();
        equipText.text = "穿戴";
        // For curPos 8, cType is 2 and loc is 3, which gives the name "btnDown_id_3_type_2_code".
        // onChangeSkill reads loc as its nonzero cmd, meaning equip at that place.
        int cType = curPos <= 5 ? 1 : 2;
        int loc = curPos <= 5 ? curPos : (curPos - 5);
        btnEquip.name = "btnDown_" + id + "_" + loc + "_" + type + "_" + cType + "_" + code;
        EventTriggerListener.Get(btnEquip.gameObject).onClick = onChangeSkill;
        return skillItem;
    }

    // 删除选择技能预设
    public void deleteSkillItem(int skillCode)
    {
        if (skillItemMap.ContainsKey(skillCode))
        {
            Destroy(skillItemMap[skillCode]);
            skillItemMap.Remove(skillCode);
        }
    }

    // 生成武学预设
    public GameObject createSkillItem(int id, string name, string info, int mp, double mppercent, int range, int target, string icon, int rare, int weaponType)
    {
        // Each call loads and instantiates a new prefab. The caller owns the object and must
        // destroy it.
        GameObject containerItem = Instantiate(Resources.Load("Prefabs/Skill/skill_item")) as GameObject;
        Transform text = containerItem.transform.Find("Text");
        Transform image = containerItem.transform.Find("Image");
        text.gameObject.SetActive(false);
        image.gameObject.SetActive(true);
        // 技能icon
        Transform iconPanel = containerItem.transform.Find("skill_icon_panel");
        GameObject iconItem = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        iconItem.transform.SetParent(iconPanel, false);
        GsGameItem gsItem = iconItem.GetComponent<GsGameItem>();
        gsItem.OnInit(GsGameItem.ICON_TYPE.SKILL, string.Empty, icon, rare, 0, GsGameItem.BOX_TYPE.BOX, string.Empty, false);
        // 技能名字
        Text skillName = containerItem.transform.Find("equip_name").GetComponent<Text>();
        // rare indexes GAME_COLOR at rare-1, so rare must be at least 1.
        skillName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[rare-1] + ">" + name + "</color>";
        // 技能描述
        Text skillInfo = containerItem.transform.Find("Scroll View/skill_info").GetComponent<Text>();
        // weaponType indexes WEAPONTYPE directly, and the combat skill path passes 0.
        skillInfo.text = "【" + Singleton<Config>.Instance.WEAPONTYPE[weaponType] + "】" + info + "【范围:" + range + "】【目标数:" + target + "】";

        Text skillInfo1 = containerItem.transform.Find("skill_info 1").GetComponent<Text>();
        // mppercent is a fraction: 0.15 is shown as "15%".
        skillInfo1.text = "消耗内力:" + mp + "+当前内力" + (mppercent * 100) + "%";

        return containerItem;
    }

    // 获得战斗武学描述
    private string getBuffDescription(string[] skills, ref int mp, ref double mppercent)
    {
        // Each entry has the form "code_multiplier". An entry whose code is missing from
        // wuxueCfgMap adds neither text nor cost.
        string desc = "自身攻击100%伤害\n";
        foreach (var s in skills)
        {
            var skill = s.Split('_');
            int _code = int.Parse(skill[0]);
            if (Singleton<GsGameData>.Instance.wuxueCfgMap.ContainsKey(_code))
            {
                zWuxue wuxue = Singleton<GsGameData>.Instance.wuxueCfgMap[_code];
                string desctmp = wuxue.descript;
                // Matches placeholders such as "{dmg=20}" and captures the number. With the entry
                // "7_3", "{dmg=20}" becomes "60".
                Regex regex = new Regex(@"\{\s*\w+\s*=\s*(\d+)\s*\}");
                if (regex.IsMatch(wuxue.descript))
                {
                    MatchCollection mc = regex.Matches(wuxue.descript);
                    foreach (Match m in mc)
                    {
                        string nStr = m.Groups[1].Value;
                        // Replace swaps every identical copy of the placeholder at once. Later
                        // matches of the same text then find nothing left to replace.
                        desctmp = desctmp.Replace(m.Value, (int.Parse(nStr) * int.Parse(skill[1])).ToString());
                    }
                }
                // Costs add up over all matched entries, and the caller's mp and mppercent are
                // updated through ref.
                mp = mp + wuxue.mp;
                mppercent = mppercent + wuxue.mppercent;
                desc = desc + desctmp + '\n';
            }
        }
        return desc;
    }

    public override void OnDestory()
    {
        // Destroys the list items built by addAllSkillItem. Setting the map to null afterwards
        // means deleteSkillItem throws until OnInit creates the map again.
        foreach (var item in skillItemMap.Values)
        {
            Destroy(item);
        }
        skillItemMap.Clear();
        skillItemMap = null;
    }
}
