/*
 * Shows one self-created skill slot, chosen by the code passed to onInit, and lets the player name
 * it and send study or reset requests for it. onInit stores curCode and draws the slot from
 * zcSkillData, or draws defaults if the slot is absent. The three buttons share one handler, which
 * sends the slot's id, the typed name and the clicked button's name to the server. onRecvStudyzcwx
 * reports the result and redraws the panel from the returned data. The description is built from
 * config entries whose text placeholders are scaled by a per-entry multiplier.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using System.Text.RegularExpressions;

public class LearnSkill : GsUIForm
{

    Transform parentPanel;

    Transform skillInfoPanel;
    Button btnClose;
    InputField nameInputField;
    Text knowNumText;
    Text goldText;
    Text silverText;

    Button btnLow;
    Button btnHigh;
    Button btnInit;

    /// <summary>
    /// Slot code set by onInit and used for the id lookup and the icon sprite key.
    /// </summary>
    int curCode;

    public override void  Awake()
    {
        parentPanel = transform;
        skillInfoPanel = parentPanel.Find("skillInfo");
        btnClose = parentPanel.FindChild("bt_close").GetComponent<Button>();

        btnLow = parentPanel.FindChild("bottom/low").GetComponent<Button>();
        btnHigh = parentPanel.FindChild("bottom/high").GetComponent<Button>();
        btnInit = parentPanel.FindChild("skillInfo/init").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = this.OnClose;
        // All three buttons share this handler; the server tells them apart by the button object's
        // name.
        EventTriggerListener.Get(btnLow.gameObject).onClick = this.onStudyzcwuxue;
        EventTriggerListener.Get(btnHigh.gameObject).onClick = this.onStudyzcwuxue;
        EventTriggerListener.Get(btnInit.gameObject).onClick = this.onStudyzcwuxue;

        nameInputField = parentPanel.Find("skillInfo/skill_name_input").GetComponent<InputField>();
        knowNumText = parentPanel.Find("learn_bg/num_text").GetComponent<Text>();
        goldText = parentPanel.Find("gold_bg/num_text").GetComponent<Text>();
        silverText = parentPanel.Find("coin_bg/num_text").GetComponent<Text>();
    }

    public void onStudyzcwuxue(GameObject go)
    {
        // Stays 0 when the slot is not yet in zcSkillData.
        int _skillId = 0;
        if(Singleton<GsGameData>.Instance.zcSkillData.ContainsKey(curCode))
        {
            _skillId  = Singleton<GsGameData>.Instance.zcSkillData[curCode].id;
        }
        string _name = nameInputField.text.Trim();
        // Since each button was found by its path, this is "low", "high" or "init".
        string btnType = go.name;
        Singleton<GsGameData>.Instance.gamenet.sendStudyzcwx(_skillId, _name, btnType);
    }

    public void onRecvStudyzcwx(zcSkill skillData, int buffCode)
    {
        // A zero code means a reset; positive picks the success wording and negative the failure
        // wording, and the absolute value is the config code, e.g. -12 describes entry 12 with
        // multiplier 1.
        if(buffCode == 0)
        {
            Singleton<UIManager>.Instance.ShowMessage("初始化成功");
        }else
        {
            string s = buffCode>0?"领悟成功，获得" : "领悟失败，失去";
            Singleton<UIManager>.Instance.ShowMessage(s + getBuffDescription(Mathf.Abs(buffCode), 1) + "的效果");    
        }
        updateSkillInfo(skillData);
    }

    public bool onInit(int code)
    {
    	curCode = code;
        if(Singleton<GsGameData>.Instance.zcSkillData.ContainsKey(code))
        {
            zcSkill skillData = Singleton<GsGameData>.Instance.zcSkillData[code];
            updateSkillInfo(skillData);
        }else
        {
            updateSkillInfo(null);
        }
        return true;
    }

    /// <summary>
    /// With null, the panel shows an empty name, only the base damage line, range 1, one target and
    /// zero cost.
    /// </summary>
    public void updateSkillInfo(zcSkill zcskill = null)
    {
        goldText.text = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer").ToString();
        silverText.text = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver").ToString();
        knowNumText.text = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("know").ToString();

        
        string name = string.Empty;
        string info = "造成自身攻击100%伤害\n";
        int attackRange = 1;
        int attackNum = 1;
        int mp = 0;
        double mppercent = 0; 
        if(zcskill != null)
        {
            name = zcskill.name;
            attackNum = zcskill.attack_num;
            attackRange = zcskill.attack_range;
            foreach(var _skill in zcskill.skills)
            {
                // Each entry is "code_multiplier", e.g. "12_3" is config 12 scaled by 3; entries
                // whose code is not in wuxueCfgMap add neither cost nor text.
                string[] curSkillStr = _skill.Split('_');
                if(Singleton<GsGameData>.Instance.wuxueCfgMap.ContainsKey(int.Parse(curSkillStr[0])))
                {
                    zWuxue curCfg = Singleton<GsGameData>.Instance.wuxueCfgMap[int.Parse(curSkillStr[0])];
                    mp += curCfg.mp;
                    mppercent += curCfg.mppercent;
                    info = info + getBuffDescription(int.Parse(curSkillStr[0]), int.Parse(curSkillStr[1])) + "\n";
                }
            }
        }

        nameInputField.text = name;
        Text talent = skillInfoPanel.Find("scroll/skill_info").GetComponent<Text>();
        talent.text = info;
        Text range = skillInfoPanel.Find("skill_range").GetComponent<Text>();
        range.text = "范围:" + attackRange;
        Text num = skillInfoPanel.Find("skill_num").GetComponent<Text>();
        num.text = "目标数:" + attackNum;
        Text mpText = skillInfoPanel.Find("skill_mp").GetComponent<Text>();
        // The percentage is stored as a fraction, so 0.25 displays as "25%".
        mpText.text = "消耗内力:" + mp + " + 当前内力" + mppercent *100 + "%";

        // The icon of an earlier call is removed, so the slot shows one icon.
        foreach (Transform oldItem in skillInfoPanel.Find("skillIcon"))
        {
            Destroy(oldItem.gameObject);
        }
        GameObject skillItem = Instantiate(Resources.Load("Prefabs/Skill/skillIcon")) as GameObject;
        skillItem.transform.SetParent(skillInfoPanel.Find("skillIcon"), false);
        Image icon = skillItem.transform.Find("obj/icon").GetComponent<Image>();
        Image bg = skillItem.transform.Find("obj/box").gameObject.GetComponent<Image>();
        icon.sprite = Singleton<GsResourceManager>.Instance.skillResMap["ZC" + (90000 + curCode)];
        icon.gameObject.SetActive(true);
        bg.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + 1 + "_0"];
        bg.gameObject.SetActive(true);
        // The icon is renamed with code 0 rather than curCode.
        icon.gameObject.name = "skillIncon_" + 0;

    }

    /// <summary>
    /// Returns an empty string when the code has no config entry.
    /// </summary>
    private string getBuffDescription(int code, int num)
    {
        string info = string.Empty;
        if(Singleton<GsGameData>.Instance.wuxueCfgMap.ContainsKey(code))
        {
            zWuxue curCfg = Singleton<GsGameData>.Instance.wuxueCfgMap[code];
            info = curCfg.descript;
            // Matches placeholders such as "{ atk = 5 }", with optional spaces, capturing the
            // digits.
            Regex reg = new Regex("\\{\\s*\\w+\\s*=\\s*(\\d+)\\s*\\}");
            if(reg.IsMatch(curCfg.descript))
            {
                MatchCollection mc = reg.Matches(curCfg.descript);
                foreach(Match m in mc)
                {
                    string _num = m.Groups[1].Value;
                    // Each placeholder becomes its number times num, e.g. "adds {atk=5} attack"
                    // with num 3 gives "adds 15 attack"; Replace swaps every copy of that exact
                    // placeholder text.
                    info = info.Replace(m.Value , (int.Parse(_num) * num).ToString());
                }
            }
        }
        return info;
    }

    public void onLearnSkill(GameObject go)
    {
       
    }

    public void ClosePanel(GameObject go)
    {
        Destroy(gameObject);
    }
}
