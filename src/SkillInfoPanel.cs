/*
 * Fills a detail popup for one skill: onInit records the code and routes either to setupSkill,
 * which reads skillCfgMap_1, or to setupzcSkill, which reads zcSkillData. Both spawn a skillIcon
 * prefab under itemPanel, set its icon and quality-frame sprites from GsResourceManager, then
 * write name, description, target count and range into fixed child Text objects. For zc skills the
 * description and inner-power cost come from summing wuxue entries, with getBuffDescription
 * scaling the numbers in each wuxue text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

public class SkillInfoPanel : GsUIForm
{
    private Transform parentPanel;
    private Transform skillIconPanel;
    private Button btnClose;

    /// <summary>
    /// setupzcSkill builds its icon key from this field, not from its argument.
    /// </summary>
    private int curCode = 0;

    public override void Awake()
    {
        parentPanel = transform;
        btnClose = parentPanel.FindChild("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;

        skillIconPanel = parentPanel.Find("itemPanel");
    }

    /// <summary>
    /// Returns true even when setupSkill stops on a missing config.
    /// </summary>
    public bool onInit(bool isZc, int code)
    {
        curCode = code;
        if (isZc)
        {
            setupzcSkill(code);
        }
        else
        {
            setupSkill(code);
        }
        return true;
    }

    public void setupSkill(int code)
    {
        // Unknown code: a message is shown and the panel is left unfilled, with no icon spawned.
        if (!Singleton<GsGameData>.Instance.skillCfgMap_1.ContainsKey(code))
        {
            Singleton<UIManager>.Instance.ShowMessage("策划配置错误, 技能code：" + code + " 不存在");
            return;
        }
        zSkillCfg zSkillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[code];

        Text skillName = transform.Find("skillName").GetComponent<Text>();
        skillName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[zSkillCfg.quality_id - 1] + ">" + zSkillCfg.name + "</color>";

        GameObject skillItem = Instantiate(Resources.Load("Prefabs/Skill/skillIcon")) as GameObject;
        skillItem.transform.SetParent(skillIconPanel, false);
        // Appends the code to the instance name, e.g. code 205 adds "_205".
        skillItem.name = skillItem.name + "_" + zSkillCfg.code;

        Image icon = skillItem.transform.Find("obj/icon").GetComponent<Image>();
        Image quality = skillItem.transform.Find("obj/box").gameObject.GetComponent<Image>();

        icon.sprite = Singleton<GsResourceManager>.Instance.skillResMap[zSkillCfg.icon];
        icon.gameObject.SetActive(true);

        // Frame key built from quality: quality 3 gives "rata_0003_0".
        quality.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + zSkillCfg.quality_id + "_0"];
        quality.gameObject.SetActive(true);
        icon.gameObject.name = "skillIncon_" + zSkillCfg.code;

        Text infoText = transform.Find("scroll/description").GetComponent<Text>();
        infoText.text = zSkillCfg.desc + "【" + Singleton<Config>.Instance.WEAPONTYPE[zSkillCfg.weapontype] +
            "】【内力消耗:" + zSkillCfg.mp + "+当前内力" + (zSkillCfg.mppercent * 100) + "%】";

        Text textTargetNum = transform.Find("textTargetNum").GetComponent<Text>();
        // This branch shows defense_num and defense_range; the zc branch shows attack_num and
        // attack_range.
        textTargetNum.text = "目标数:" + zSkillCfg.defense_num;

        Text textNum = transform.Find("textNum").GetComponent<Text>();
        textNum.text = "范围:" + zSkillCfg.defense_range;
    }

    public void setupzcSkill(int code)
    {
        zcSkill zcSkill = Singleton<GsGameData>.Instance.zcSkillData[code];

        string buffStr = "造成自身攻击100%伤害\n";
        string skillName = "自创武学";
        int mp = 0;
        double mppercent = 0;
        // Defaults used when zcSkill is null: default name, 1 target, range 1 and only the base
        // damage line.
        int defense_range = 1;
        int defense_num = 1;
        string strGrow = string.Empty;

        if (zcSkill != null)
        {
            skillName = zcSkill.name;

            defense_num = zcSkill.attack_num;
            defense_range = zcSkill.attack_range;
            foreach (string skillbuff in zcSkill.skills)
            {
                // Entries are "wuxueCode_multiplier"; codes missing from wuxueCfgMap are skipped
                // and add no cost.
                string[] param = skillbuff.Split('_');
                if (Singleton<GsGameData>.Instance.wuxueCfgMap.ContainsKey(int.Parse(param[0])))
                {
                    zWuxue wxCfg = Singleton<GsGameData>.Instance.wuxueCfgMap[int.Parse(param[0])];
                    mp += wxCfg.mp;
                    mppercent += wxCfg.mppercent;
                    buffStr += getBuffDescription(int.Parse(param[0]), int.Parse(param[1]));
                }
            }
        }
                
        GameObject skillItem = Instantiate(Resources.Load("Prefabs/Skill/skillIcon")) as GameObject;
        skillItem.transform.SetParent(this.skillIconPanel, false);

        Image icon = skillItem.transform.Find("obj/icon").GetComponent<Image>();
        Image quality = skillItem.transform.Find("obj/box").gameObject.GetComponent<Image>();

        // Keyed by curCode, which matches code only when called through onInit.
        icon.sprite = Singleton<GsResourceManager>.Instance.skillResMap["ZC" + (90000 + curCode)];
        icon.gameObject.SetActive(true);

        // zc skills always use the quality-1 frame and GAME_COLOR[1] for the name.
        quality.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + 1 + "_0"];
        quality.gameObject.SetActive(true);
        icon.gameObject.name = "skillIncon_" + 0;
        
        Text textTargetNum = transform.Find("textTargetNum").GetComponent<Text>();
        textTargetNum.text = "目标数:" + defense_num;

        Text textNum = transform.Find("textNum").GetComponent<Text>();
        textNum.text= "范围:" + defense_range;
        
        Text name = transform.Find("skillName").GetComponent<Text>();
        name.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[1] + ">" + skillName + "</color>";

        Text infoText = transform.Find("scroll/description").GetComponent<Text>();
        // With mp 20 and mppercent 0.1 the cost reads 20 + current inner power 10%.
        infoText.text = buffStr + "【内功】【内力消耗:" + mp + "+当前内力" + (mppercent * 100) + "%】";
    }

    private string getBuffDescription(int code, int num)
    {
        string buffStr = string.Empty;

        // Unknown codes yield an empty string, adding nothing to the caller's text.
        if (Singleton<GsGameData>.Instance.wuxueCfgMap.ContainsKey(code))
        {
            zWuxue wxCfg = Singleton<GsGameData>.Instance.wuxueCfgMap[code];
            string sdesc = wxCfg.descript;
            System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(@"\{\s*\w+\s*=\s*(\d+)\s*\}");
            if (rg.IsMatch(wxCfg.descript))
            {
                System.Text.RegularExpressions.MatchCollection mc = rg.Matches(wxCfg.descript);
                foreach (System.Text.RegularExpressions.Match m in mc)
                {
                    var param = m.Groups[1].Value;
                    // Each placeholder becomes its digits times num: "{dmg=5}" with num 3 becomes
                    // "15".
                    sdesc = sdesc.Replace(m.Value, (int.Parse(param) * num).ToString());
                }
            }

            buffStr = sdesc;
        }

        return buffStr;
    }

    public void ClosePanel(GameObject go)
    {
        // Destroys the whole popup, not only this component.
        Destroy(this.gameObject);
    }
};
