/*
 * Edits the battle settings held in GsGameData.atkSetList as three rows of on/off flags. Start
 * builds one Toggle per flag from the stored values, with 6 for equipment, 6 for kung fu and 5 for
 * log. OnSaveSet writes the toggle states back as new arrays, sends the configuration and closes
 * the panel. OnCancelAll only clears the toggles and stores nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleSet : MonoBehaviour
{
    /// <summary>
    /// Labels for the six kung-fu toggles; entry i is coloured with GAME_COLOR[i] in Start.
    /// </summary>
    private string[] kungFuTitles = new string[6] { "白色武功", "绿色武功", "蓝色武功", "紫色武功", "橙色武功", "红色武功" };
    private string[] logTitles = new string[5] { "战况", "战果", "银两", "经验", "道具" };

    private Transform parentPanel, equipmentPanel, logPanel, kungFuPanel;
    private Button btnSave, btnCancel, btnClose;

    private List<Toggle> equiptoggleList, kungFutoggleList, logtoggleList;
    private List<int[]> atkset;//0为武功，1为装备，2为打印信息
    private void Awake()
    {
        parentPanel = transform;
        equipmentPanel = parentPanel.Find("content/equipmentPanel").transform;
        kungFuPanel = parentPanel.Find("content/kungFuPanel").transform;
        logPanel = parentPanel.Find("content/logPanel").transform;
        btnClose = parentPanel.Find("content/btnClose").GetComponent<Button>();
        btnSave = parentPanel.Find("content/btn_set_panel/btnSetSave").GetComponent<Button>();
        btnCancel = parentPanel.Find("content/btn_set_panel/btnCancel").GetComponent<Button>();

        btnClose.onClick.AddListener(OnClose);
        btnCancel.onClick.AddListener(OnCancelAll);
        btnSave.onClick.AddListener(OnSaveSet);
    }

    private void Start()
    {
        equiptoggleList = new List<Toggle>();
        kungFutoggleList = new List<Toggle>();
        logtoggleList = new List<Toggle>();
        // The stored rows must hold at least 6, 6 and 5 entries, or the indexing below throws.
        atkset = Singleton<GsGameData>.Instance.atkSetList;
        //先取装备
        for (int i = 0; i < 6; i++)
        {
            // Children are named equipment_item1 to equipment_item6, so loop index i maps to the
            // name i + 1.
            Transform _t = equipmentPanel.Find("equipment_item" + (i + 1)).transform;
            Toggle toggle = _t.GetComponent<Toggle>();
            Text name = _t.Find("name").GetComponent<Text>();
            // Wraps the title in a rich-text colour tag, so i = 0 uses GAME_COLOR[0] around
            // EQUIPTITLES[0].
            name.text = "<color="+Singleton<Config>.Instance.GAME_COLOR[i]+">" + Singleton<Config>.Instance.EQUIPTITLES[i] + "</color>";
            if (atkset[1][i] == 1)
            {
                toggle.isOn = true;
            }
            else
            {
                toggle.isOn = false;
            }
            equiptoggleList.Add(toggle);
        }

        for(int i = 0; i < 6; i++)
        {
            Transform _t = kungFuPanel.Find("kungFu_item" + (i + 1)).transform;
            Toggle toggle = _t.GetComponent<Toggle>();
            Text name = _t.Find("name").GetComponent<Text>();
            name.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[i] + ">" + kungFuTitles[i] + "</color>";
            if (atkset[0][i] == 1)
            {
                toggle.isOn = true;
            }
            else
            {
                toggle.isOn = false;
            }
            kungFutoggleList.Add(toggle);
        }

        for(int i = 0; i < 5; i++)
        {
            Transform _t = logPanel.Find("log_item" + (i + 1)).transform;
            Toggle toggle = _t.GetComponent<Toggle>();
            Text name = _t.Find("name").GetComponent<Text>();
            if (atkset[2][i] == 1)
            {
                toggle.isOn = true;
            }
            else
            {
                toggle.isOn = false;
            }
            // Log labels get plain text with no colour tag.
            name.text = logTitles[i];
            logtoggleList.Add(toggle);
        }
        // Ends the loading indicator only after every toggle shows the stored settings.
        Singleton<UIManager>.Instance.endLoading();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClose()
    {
        // Destroy takes effect at the end of the frame, so the list clearing that follows still
        // runs.
        Destroy(gameObject);
        equiptoggleList.Clear(); equiptoggleList = null;
        kungFutoggleList.Clear(); kungFutoggleList = null;
        logtoggleList.Clear(); logtoggleList = null;
    }

    //保存设置到内存，再发到服务器
    public void OnSaveSet()
    {
        // The list is rebuilt by appending, so the add order below sets the indices: kung fu
        // first, then equipment, then log, which matches how Start reads them.
        Singleton<GsGameData>.Instance.atkSetList.Clear();
        // Array lengths follow the toggle counts, so the saved rows are 6, 6 and 5 long.
        int[] kungFuset = new int[kungFutoggleList.Count];
        for (int i = 0; i < kungFutoggleList.Count; i++)
        {
            kungFuset[i] = kungFutoggleList[i].isOn ? 1 : 0;
        }
        Singleton<GsGameData>.Instance.atkSetList.Add(kungFuset);

        int[] equipset = new int[equiptoggleList.Count];
        for (int i = 0; i < equiptoggleList.Count; i++)
        {
            equipset[i] = equiptoggleList[i].isOn ? 1 : 0;
        }
        Singleton<GsGameData>.Instance.atkSetList.Add(equipset);

        int[] logtoggleset = new int[logtoggleList.Count];
        for (int i = 0; i < logtoggleList.Count; i++)
        {
            logtoggleset[i] = logtoggleList[i].isOn ? 1 : 0;
        }
        Singleton<GsGameData>.Instance.atkSetList.Add(logtoggleset);
        // Sent only after all three rows are appended; the panel then closes through OnClose.
        Singleton<GsGameData>.Instance.gamenet.SendClintConfig();
        OnClose();
    }

    public void OnCancelAll()
    {
        // Only the toggles change; atkSetList keeps its old values until OnSaveSet runs.
        foreach (Toggle t in equiptoggleList)
        {
            t.isOn = false;
        }

        foreach (Toggle t in kungFutoggleList)
        {
            t.isOn = false;
        }

        foreach (Toggle t in logtoggleList)
        {
            t.isOn = false;
        }
    }
}
