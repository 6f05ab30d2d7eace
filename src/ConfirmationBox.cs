/*
 * Confirmation dialog for bulk actions filtered by quality: selling equipment, breaking equipment
 * down, or learning skills. Awake binds six quality toggles and the buttons, Start labels each
 * toggle with its quality color and title, and OnInit sets the title and subscribes the matching
 * handler to BtnClickEvent. On OK the handler turns the checked toggles into a comma-separated
 * list of 1-based indexes and sends it to the server. The sell and break-down handlers also play a
 * sound when the storage panel is registered, and the dialog is then destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class ConfirmationBox : MonoBehaviour {
   
    private Transform parentPanel;
    private Text titleText;
    private Button btnOk;
    private Button btnCancel;
    private Button btnClose;
    public enum BoxType
    { 
        SELL,
        RESOLVE,
        LEARN
    }
    /// <summary>
    /// Runs after Awake, so selectItems is already filled; GAME_COLOR and EQUIPTITLES are read by
    /// toggle index and need at least six entries.
    /// </summary>
    void Start()
    {
        //初始化筛选框中文字颜色
        for (int i = 0; i < selectItems.Length; i++)
        {
            Text text = selectItems[i].transform.Find("Label").GetComponent<Text>();
            text.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[i] + ">" + Singleton<Config>.Instance.EQUIPTITLES[i] + "</color>";
        }
    }
    void Awake() 
    {
        parentPanel = transform;
        // GameObject.Find only sees active objects, so an active cangku_panel must exist when this
        // dialog is created.
        cangkuPanel = GameObject.Find("cangku_panel").transform;
        titleText = parentPanel.Find("bg_panel_mid/label").GetComponent<Text>();
        btnOk = parentPanel.Find("btnOk").GetComponent<Button>();
        btnCancel = parentPanel.Find("btnCancel").GetComponent<Button>();
        btnClose = parentPanel.Find("btnClose").GetComponent<Button>();
        EventTriggerListener.Get(btnOk.gameObject).onClick = OnClickOk;
        EventTriggerListener.Get(btnCancel.gameObject).onClick = OnClickCancel;
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClickClose;
        isSelected = new int[6];
        // Children item_1 to item_6 fill slots 0 to 5.
        for (int i = 0; i < selectItems.Length; i++) 
        {
            selectItems[i] = parentPanel.Find("content/item_" + (i+1)).GetComponent<Toggle>();
        }
    }
    public delegate void BtnOnClick(GameObject go);
    public event BtnOnClick BtnClickEvent;//点击确定时触发事件
    public void OnInit(GameObject go, BoxType type) 
    {
        switch (type) 
        {
            case BoxType.SELL:
                titleText.text = "一键卖出";
                BtnClickEvent += OnSell;
                break;
            case BoxType.RESOLVE:
                titleText.text = "一键拆解";
                BtnClickEvent += OnResove;
                break;
            case BoxType.LEARN:
                titleText.text = "一键卖出";
                BtnClickEvent += OnLearn;
                break;
        }
    }
    /// <summary>
    /// 一键卖出装备
    /// </summary>
    public void OnSell(GameObject go) 
    {
        Debuger.Log("卖出");
        StringBuilder str = new StringBuilder();
        // Builds the quality list, e.g. toggles 1, 3 and 4 checked give "1,3,4"; with none checked
        // an empty string is sent.
        for (int i = 0; i < selectItems.Length; i++)
        {
            if (selectItems[i].isOn) 
            {
                if (str.Length == 0)
                {
                    str.Append(i + 1);
                }
                else
                {
                    str.Append("," + (i + 1));
                }
            }
        }
        Singleton<GsGameData>.Instance.gamenet.SendSellAllEquipment(str.ToString());
        //卖出播放音效
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("cangku_panel"))
        { 
            PlayerStorage ps = Singleton<UIManager>.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
            Singleton<SoundManager>.Instance.playAudio(ps.audioSource, "get_silver", 2, false);
        }
        OnClickClose();
    }
    /// <summary>
    /// 一键拆解装备
    /// </summary>
    public void OnResove(GameObject go)
    {
        Debuger.Log("拆解");
        StringBuilder str = new StringBuilder();
        for (int i = 0; i < selectItems.Length; i++)
        {
            if (selectItems[i].isOn) 
            {
                if (str.Length == 0)
                {
                    str.Append(i + 1);
                    
                }
                else
                {
                    str.Append("," + (i + 1));
                }
            }
        }
        Singleton<GsGameData>.Instance.gamenet.SendResolveAllEquipment(str.ToString());
        //拆解播放音效
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("cangku_panel"))
        {
            PlayerStorage ps = Singleton<UIManager>.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
            Singleton<SoundManager>.Instance.playAudio(ps.audioSource, "split_prop", 2, false);
        }
        OnClickClose();
    }
    /// <summary>
    /// 一键学习武学
    /// </summary>
    public void OnLearn(GameObject go) 
    {
        Debuger.Log("卖出");
        StringBuilder str = new StringBuilder();
        for (int i = 0; i < selectItems.Length; i++)
        {
            if (selectItems[i].isOn) 
            {
                if (str.Length == 0)
                {
                    str.Append(i + 1);
                }
                else
                {
                    str.Append("," + (i + 1));
                }
            }
        }
        Singleton<GsGameData>.Instance.gamenet.SendLearnAllSkill(str.ToString());
        OnClickClose();
    }
    Transform cangkuPanel;
    int[] isSelected;//品质复选是否选择
    public void OnClickOk(GameObject go) 
    {
        // Runs the handler chosen in OnInit; OnInit must have run so the event has a subscriber.
        BtnClickEvent(go);
        OnClickClose();
    }
    public void OnClickCancel(GameObject go) 
    {
        OnClickClose();
    }
    public void OnClickClose(GameObject go = null) 
    {
        Destroy(this.gameObject);
    }
    bool begin;
    /// <summary>
    /// Sized at six here, before Awake runs, so Awake can assign each slot and every loop runs over
    /// all six.
    /// </summary>
    Toggle[] selectItems = new Toggle[6];//品质筛选条件
    void Update()
    {
    }
}
