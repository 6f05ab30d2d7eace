/*
 * Shows milestone achievements as a row of group label buttons and, for the selected group, a top
 * summary cell plus one cell per sub-achievement, each with rewards, progress and a claim button.
 * All data comes from the GsGameData singleton: achievementCfg for static config, milePostMap for
 * claim state keyed "group_sub", mileProgress, MilePostCount and newMileGroupId. Awake builds the
 * labels once and sends the group 1 request. onChangeLabel tears down and rebuilds the cells for
 * one group. Label and claim clicks only send network requests and do not redraw the view
 * themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using Assets.Scripts.Game.Framework;

public class MilestoneView : GsUIForm
{
    public Sprite[] btnSprite;

    /// <summary>
    /// Group currently drawn. It starts at 0, so a call to onChangeLabel with group 0 returns at
    /// once until another group has been shown.
    /// </summary>
    private int currentGroup;
    private Button btnClose;
    private Transform lableListPanel;
    private Transform itemListPanel;
    private Transform topCell;
    /// <summary>
    /// Sub-achievement cells keyed by subid; they belong to the group currently shown and are
    /// destroyed on each group change.
    /// </summary>
    private Dictionary<int,GameObject> itemObjects;
    private Dictionary<int,GameObject> labelObjects;
    public MilestoneView()
    { 
    
    }

// Use this for initialization
 void Awake () 
 {
        myParentPanel = this.transform;
        itemObjects = new Dictionary<int, GameObject>();
        labelObjects= new Dictionary<int, GameObject>();

        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;

        lableListPanel = myParentPanel.Find("label_list/Content");
        itemListPanel = myParentPanel.Find("cellPanel/scrollView/content");
        topCell = myParentPanel.Find("topPanel");

        if (labelObjects.Count == 0)
        {
            addBtnObjects();
        }
       
        // Sends the same request that onClickLabel sends, here for group 1.
        Singleton<GsGameData>.Instance.gamenet.sendMilepost(1);

    }
	
	

    public void addBtnObjects()
    {
            // Records with subid 0 act as group headers, so this query yields one label per group,
            // ordered by groupid.
            var dic =from n in Singleton<GsGameData>.Instance.achievementCfg
                     where n.Value.subid == 0
                     orderby n.Value.groupid
                     select n;

            foreach (KeyValuePair<int, zAchievementCfg> item in dic)
            {
                if (!labelObjects.ContainsKey(item.Value.groupid))
                {
                    GameObject pointGO = Instantiate(Resources.Load("Prefabs/Milestone/btnLabel")) as GameObject;
                    pointGO.transform.SetParent(lableListPanel, false);
                    // onClickLabel splits this name on '_' and parses the second part as the group
                    // id, so group 7 becomes "lable_7".
                    pointGO.name = "lable_" + item.Value.groupid;
                    Text lab = pointGO.transform.Find("Text").GetComponent<Text>();
                    lab.text = item.Value.groupname;
                    EventTriggerListener.Get(pointGO).onClick = onClickLabel;

                    labelObjects.Add(item.Value.groupid, pointGO);
                }
            }
    }

    //改变标签
    public void onChangeLabel(int groupId)
    {
        // This guard skips a redraw of the group already shown; onClickGet resets currentGroup to
        // 0 so the same group can be redrawn after a claim.
        if (currentGroup == groupId) return;

        currentGroup = groupId;
        //移出上一标签的元素
        foreach (KeyValuePair<int,GameObject> item in itemObjects)
        {
            Destroy(item.Value);
        }
        itemObjects.Clear();

        //设置按钮
        foreach (KeyValuePair<int, GameObject> item in labelObjects)
        {
            item.Value.transform.Find("new").gameObject.SetActive(false);
            item.Value.GetComponent<Toggle>().isOn = false;
        }
        labelObjects[groupId].GetComponent<Toggle>().isOn = true;
        // Each entry must parse as an int and name a group that has a label, or the dictionary
        // lookup throws.
        foreach (string s in Singleton<GsGameData>.Instance.newMileGroupId)
        {
            labelObjects[int.Parse(s)].transform.Find("new").gameObject.SetActive(true);
        }

        var dic = from n in Singleton<GsGameData>.Instance.achievementCfg
                  where n.Value.groupid == groupId
                  orderby n.Value.id
                  select n;

        foreach (KeyValuePair<int, zAchievementCfg> item in dic)
        {
            zAchievementCfg cfg = item.Value;
            // This key matches milePostMap entries; for example group 3, sub 2 gives "3_2", and
            // the top cell uses "3_0".
            string postKey = cfg.groupid + "_" + cfg.subid;
            if (item.Value.subid == 0)
            {
                setupAchievementCellByCfg(topCell, cfg);
              
            }
            else
            {
                Transform cell;
                //创建
                if (itemObjects.ContainsKey(item.Value.subid))
                {
                    // itemObjects was cleared above, so this branch is reached only when two
                    // configs in the same group share a subid; the second config then redraws the
                    // first one's cell.
                    cell = (itemObjects[cfg.subid] as GameObject).transform;
                }
                else
                {
                    GameObject pointGO = Instantiate(Resources.Load("Prefabs/Milestone/MilestoneCell")) as GameObject;
                    pointGO.transform.SetParent(itemListPanel, false);
                    itemObjects.Add(cfg.subid, pointGO);
                    cell = pointGO.transform;

                    Button getBtn = pointGO.transform.Find("btn_get").GetComponent<Button>();
                    // This sprite is the default for cells with no milePostMap entry; setupGetBtn
                    // replaces it when an entry exists.
                    getBtn.image.sprite = btnSprite[1];
                    setupGetBtn(getBtn, postKey);

                    // Progress is per group, not per sub-achievement, so every cell in the group
                    // shows the same numerator, for example "3/10".
                    int progress = Singleton<GsGameData>.Instance.mileProgress.ContainsKey(cfg.groupid) ? Singleton<GsGameData>.Instance.mileProgress[cfg.groupid] : 0; ;

                    pointGO.transform.Find("lab_title").GetComponent<Text>().text = cfg.descript;
                    pointGO.transform.Find("lab_progress").GetComponent<Text>().text = progress+"/"+cfg.target;
                    
                }

                setupAchievementCellByCfg(cell, cfg);
            }
        }


        Button getbtn = topCell.transform.Find("btn_get").GetComponent<Button>();
        getbtn.image.sprite = btnSprite[1];
        // The top cell's button is reused across groups, which is why setupGetBtn clears its
        // handler and label first.
        setupGetBtn(getbtn, groupId + "_0");


        // The slider fraction is claimed count divided by the number of sub cells. For example, 3
        // of 4 gives 0.75 and 75%. With no sub cells it is 0.
        float postCount = Singleton<GsGameData>.Instance.MilePostCount.ContainsKey(groupId) ? Singleton<GsGameData>.Instance.MilePostCount[groupId] : 0;

        Slider planecount = topCell.transform.Find("Slider").GetComponent<Slider>();
        planecount.value = itemObjects.Count > 0 ? postCount / itemObjects.Count : 0;
       
        int percent=itemObjects.Count > 0 ? Mathf.RoundToInt(postCount / itemObjects.Count*100) : 0;
        // The percentage is capped, so 5 claimed of 4 cells gives 125, which is shown as 100%.
        if (percent > 100) percent = 100;
        topCell.transform.Find("Slider/Text").GetComponent<Text>().text = percent + "%";
        // Main page currency UI
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("shouye_panel"))
        {
            // The currency text on the main page is refreshed only while that form is registered
            // with UIManager.
            MainPage mainPage = Singleton<UIManager>.Instance.UIFormMap["shouye_panel"].GetComponent<MainPage>();
            mainPage.SetGoldText();
            mainPage.SetSliverText();
        }
    }

    /// <summary>
    /// Buttons whose key has no entry in milePostMap keep the sprite the caller set and get no
    /// handler. The top button is reused across groups, so its label and handler are cleared first.
    /// </summary>
    private void setupGetBtn(Button btn,string postKey)
    {
        btn.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        EventTriggerListener.Get(btn.gameObject).onClick = null;
        if (Singleton<GsGameData>.Instance.milePostMap.ContainsKey(postKey))
        {
            zMilePost post = Singleton<GsGameData>.Instance.milePostMap[postKey];
            // hasget selects the sprite: 0 means unclaimed and gets a click handler, and 1 means
            // claimed and shows the claimed text.
            btn.image.sprite = btnSprite[post.hasget];
            if (post.hasget==0)//等于0只赋值key
            {
                btn.name = post.id+"_"+post.groupid;
                EventTriggerListener.Get(btn.gameObject).onClick = onClickGet;
            }
            else if(post.hasget == 1)//等1还要设置文字
            {
                btn.transform.Find("Text").GetComponent<Text>().text = "已领取";
            }
        }
    }

    private void setupAchievementCellByCfg(Transform cell,zAchievementCfg cfg)
    {
        // All three icon slots are hidden first, so slots left over from a previous config do not
        // stay visible.
        for (int m = 0; m < 3; m++)
        {
            cell.Find("IconItem_"+ m).gameObject.SetActive(false);
        }

        switch (cfg.goods)
        {
            case "0":
                Text lab_1 = cell.transform.Find("lab_silver/text").GetComponent<Text>();
                lab_1.text = cfg.nums;
                break;
            case "1":
                Text lab_2 = cell.transform.Find("lab_gold/text").GetComponent<Text>();
                lab_2.text = cfg.nums;
                break;
            default:
                string[] goods = cfg.goods.Split(',');
                string[] counts = cfg.nums.Split(',');
                // Any other goods value is read as a comma list of prop ids paired by index with
                // nums, and at most three are shown. For example, goods "101,205" with nums "5,1"
                // fills two slots with counts "5" and "1". Each id must exist in propCfgMap, and
                // nums needs at least as many entries as goods.
                int count = goods.Length>3?3:goods.Length;
                for (int m = 0; m < count; m++)
                {
                    int id = int.Parse(goods[m]);
                    zProp propCfg = Singleton<GsGameData>.Instance.propCfgMap[id];
                    Transform child = cell.Find("IconItem_" + m);
                    child.gameObject.SetActive(true);
                    GsGameItem itemIcon = child.GetComponent<GsGameItem>();
                    itemIcon.OnInit(GsGameItem.ICON_TYPE.ITEM, string.Empty, propCfg.icon, propCfg.quality_id, 0, GsGameItem.BOX_TYPE.BOX, counts[m], false);
                    // id is declared inside the loop, so each slot's click handler captures its
                    // own prop id.
                    EventTriggerListener.Get(child.gameObject).onClick = delegate(GameObject go) { Singleton<UIManager>.Instance.showItemInfoByCode(id, 1); };
                }
                break;
        }
    }
    //领取按钮
    private void onClickGet(GameObject go)
    {
        string[] keys = go.name.Split('_');//id+"_"+groupid
        EventTriggerListener.Get(go).onClick = null;
        // The name is set back to "btn_get" because cell setup finds this button by that name, and
        // the encoded name would otherwise make the next Find fail.
        go.name = "btn_get";
        currentGroup = 0;
        Singleton<GsGameData>.Instance.gamenet.sendGetMilepostgift(keys[0], int.Parse(keys[1]));
        
    }

    private void onClickLabel(GameObject go)
    {
        string[] keys = go.name.Split('_');//groupid
        // The toggle is turned off here; onChangeLabel is what sets the selected label's toggle
        // on.
        go.GetComponent<Toggle>().isOn = false;
        Singleton<GsGameData>.Instance.gamenet.sendMilepost(int.Parse(keys[1]));
    }

    public override void OnDestory()
    {
        // The view destroys the cell and label objects it instantiated, then drops both
        // dictionaries.
        foreach (KeyValuePair<int, GameObject> item in itemObjects)
        {
            Destroy(item.Value);
        }
        itemObjects.Clear();
        itemObjects = null;

        foreach (KeyValuePair<int, GameObject> item in labelObjects)
        {
            Destroy(item.Value);
        }
        labelObjects.Clear();
        labelObjects = null;
    }

}
