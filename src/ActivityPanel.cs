/*
 * Shows a scrollable list of activities and a detail panel for one of them. Start asks the game
 * network for the list, and loadActivityList builds one clickable row per entry, storing the entry
 * id in the row's object name. Clicking a row requests that activity by id and opens the info
 * panel at once, so its texts stay as they were until ShowActivityInfo fills them. Clicking the
 * info panel hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

public class ActivityPanel : GsUIForm
{
    public GameObject ativityitem;
    private Transform content, infoPanel;
    private Text _titleText, _dateText, _infoText;
    private Button btn_Close;

	public override void Awake()
	{
        myParentPanel = transform;
        content = myParentPanel.Find("activityPanel/scrollView/content");
        infoPanel = myParentPanel.Find("infoPanel");
        _titleText = infoPanel.Find("title").GetComponent<Text>();
        _dateText = infoPanel.Find("date").GetComponent<Text>();
        _infoText = infoPanel.Find("scrollView/info").GetComponent<Text>();
        btn_Close = myParentPanel.Find("btnClose").GetComponent<Button>();

        EventTriggerListener.Get(btn_Close.gameObject).onClick = OnClose;
        //点击内容关闭
        EventTriggerListener.Get(infoPanel.gameObject).onClick = OnClickInfo;
    }

	// Use this for initialization
	void Start ()
	{
        Singleton<GsGameData>.Instance.gamenet.SendGetActivityList();
	}

    public void loadActivityList(JsonData json)
    {
        GameObject item;
        for (int i = 0; i < json.Count; i++)
        {
            item = Instantiate(ativityitem);
            item.transform.SetParent(content, false);
            // Stores the id in the name for OnClickItem to read back, e.g. id 12 gives
            // "activity_12".
            item.name = "activity_" + json[i]["id"];
            item.transform.Find("label").GetComponent<Text>().text = "活动" + (i + 1) + ":" + json[i]["title"];
            item.transform.Find("date").GetComponent<Text>().text = "活动时间:" + json[i]["begintime"] + "-" + json[i]["endtime"];

            EventTriggerListener.Get(item).onClick = OnClickItem;
        }
    }

    public void OnClickItem(GameObject go)
    {
        // Splitting "activity_12" at '_' leaves "12" in s[1], which int.Parse turns into 12.
        string[] s = go.name.Split('_');
        Singleton<GsGameData>.Instance.gamenet.SendGetActivityById(int.Parse(s[1]));
        infoPanel.gameObject.SetActive(true);
    }

    public void ShowActivityInfo(JsonData json)
    {
        _titleText.text = (string)json["title"];
        _dateText.text = json["begintime"] + "-" + json["endtime"];
        _infoText.text = (string)json["content"];
    }

    public void OnClickInfo(GameObject go)
    {
        if (infoPanel.gameObject.activeInHierarchy)
        {
            infoPanel.gameObject.SetActive(false);
        }
    }
}
