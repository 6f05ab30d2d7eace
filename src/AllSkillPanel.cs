/*
 * Builds a scrolling grid of skill icons, either one per entry in skillData or eleven fixed
 * self-created slots checked against zcSkillData. OnInit chooses the mode and stores isZc, which
 * showSkillInfo later passes to SkillInfoPanel. Each clickable object is named with its skill code
 * after an underscore, and both click handlers split that name to recover the code before opening
 * a detail panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;

public class AllSkillPanel : GsUIForm {

    Transform parentPanel;
    Button btnClose;
    Transform skillIconPanel;
    bool isZc;

    List<GameObject> skillList;



    public override void Awake()
    {
        parentPanel = transform;
        btnClose = parentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = this.OnClose;
        // Icons are parented here, so this path must exist in the prefab before either init method
        // runs.
        skillIconPanel = parentPanel.Find("scrollView/content");
        skillList = new List<GameObject>();
    }

    public void OnInit(bool _isZc)
    {
        isZc = _isZc;
        // In self-created mode the title text is replaced before the slots are built.
        if(_isZc)
        {
        	Text titleText = transform.Find("bg_title/Text").GetComponent<Text>();
			titleText.text = "自创武学";
			initZCSkillIcons();
		}
        else
      		initSkillIcons();
    }

    public void initSkillIcons()
    {
		int count = 0;
        for (int i = 0; i < Singleton<GsGameData>.Instance.propList.Count; i++)
        {
			if(Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].type==5)
        		count++;
        }
        foreach(var it in Singleton<GsGameData>.Instance.skillData)
			{
				zSkillCfg skillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[it.Key];
				GameObject iconObj = Instantiate(Resources.Load("Prefabs/Skill/skillIcon")) as GameObject;
				iconObj.transform.SetParent(skillIconPanel,false);
				// The code after the underscore is what showSkillInfo later parses, though the
				// click handler sits on the child icon, which is renamed below.
				iconObj.name = iconObj.name + "_" +  skillCfg.code;
				Image icon = iconObj.transform.Find("obj/icon").GetComponent<Image>();
				Image bg = iconObj.transform.Find("obj/box").gameObject.GetComponent<Image>();
				icon.sprite = Singleton<GsResourceManager>.Instance.skillResMap[skillCfg.icon];
				icon.gameObject.SetActive(true);
				// The frame sprite key is built from the quality, e.g. quality_id 2 gives
				// "rata_0002_1".
				bg.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + skillCfg.quality_id + "_1"];
				bg.gameObject.SetActive(true);
				
				icon.gameObject.name = "skillIncon_" + skillCfg.code;
				EventTriggerListener.Get(icon.gameObject).onClick = this.showSkillInfo;
			}
    }

    public void initZCSkillIcons()
    {
    	// Slot codes run from 1 to 11, giving eleven items.
    	for(int i=1;i<12;i++)
    	{
    		GameObject tmp = createZcskillItem(i);
    		tmp.transform.SetParent(skillIconPanel,false);
    		if(Singleton<GsGameData>.Instance.zcSkillData.ContainsKey(i))
    		{
    			EventTriggerListener.Get(tmp.gameObject).onClick = this.showZcskill;
    		}else
    		{
    			Image icon = tmp.transform.Find("obj/icon").GetComponent<Image>();
				// Slots the player does not have get no click handler and are tinted with red
				// removed.
				icon.color = new Color(0,1,1);
    		}
    	}
    }

    private GameObject createZcskillItem(int code)
    {
    	GameObject iconObj = Instantiate(Resources.Load("Prefabs/Skill/skillIcon")) as GameObject;
    	iconObj.name = "skillIncon_" + code;
		Image icon = iconObj.transform.Find("obj/icon").GetComponent<Image>();
		Image bg = iconObj.transform.Find("obj/box").gameObject.GetComponent<Image>();
		// Sprite key is "ZC" plus 90000 plus the slot code, e.g. code 3 reads "ZC90003".
		icon.sprite = Singleton<GsResourceManager>.Instance.skillResMap["ZC" + (90000 + code)];
		icon.gameObject.SetActive(true);
		bg.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + 1 + "_1"];
		bg.gameObject.SetActive(true);
		return iconObj;
    }

	public void showSkillInfo(GameObject go)
	{ 
        // A name such as "skillIncon_7" splits into two parts, and the second, 7, is the skill
        // code.
        string[] infos = go.name.Split('_');
        Debuger.Log("showSkillInfo name:" + go.name);
        GameObject skillInfo = Singleton<UIManager>.Instance.CreateForm(parentPanel,"skillInfoPanel", "Prefabs/Skill/skillInfoPanel");
        var panel = skillInfo.GetComponent<SkillInfoPanel>();
        panel.onInit(isZc,int.Parse(infos[1]));
	}

    public void showZcskill(GameObject go)
    {
        string[] infos = go.name.Split('_');
        Debuger.Log("show zc skill name:" + go.name);

        // The learn panel is created under this panel's parent rather than under this panel, so it
        // is not a child of the panel that is closed just after.
        var skillInfo = Singleton<UIManager>.Instance.CreateForm(parentPanel.parent,"LearnSkillPanel", "Prefabs/Skill/learnSkillPanel");
        var panel = skillInfo.GetComponent<LearnSkill>();
        panel.onInit(int.Parse(infos[1]));
        OnClose(this.gameObject);
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Destroys every object held in skillList, empties the list, then destroys this panel.
    /// </summary>
    public void ClosePanel(GameObject go)
    {
        foreach (var item in skillList)
        {
            Destroy(item.gameObject);
        }
        skillList.Clear();
        Destroy(this.gameObject);
    }
}
