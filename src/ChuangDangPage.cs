/*
 * Runs a Unity map screen of barrier stages with slide-out chat and log panels, keeping progress
 * in the shared GsGameData properties maxwarcode, pass_num, lastwarcode and the type counters.
 * Awake caches UI nodes by hierarchy path, OnLoad maps sprites by name, and Start builds up to ten
 * numbered map nodes, fills each with three barriers from barrierCfgMap, then tries to open the
 * next group. Clicking a reached barrier sends an attack and starts a one-second cooldown.
 * updateMap and canUnLockMap move maxwarcode forward as pass counts reach their targets, and
 * loadMap adds two nodes at the top when a group opens. Chat and log rows come in through public
 * methods and are trimmed from the oldest end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using DG.Tweening;


public class ChuangDangPage : GsUIForm
{
    private Transform infoPanel;

    public float x;

    public float y;

    private ScrollRect chatscrollview;

    private ScrollRect logscrollview;

    private Transform bottomCanvas;

    /// <summary>
    /// CreateChatInfoItem picks one of four tiers by VIP number: 0 to 3, 4 to 6, 7 to 9, and
    /// anything higher. The array therefore needs at least four entries.
    /// </summary>
    public Sprite[] vipImages;

    /// <summary>
    /// Indexed by level minus one, so level 1 uses entry 0 and a level of 0 or below throws.
    /// </summary>
    public Sprite[] levelImages;

    private Transform bottomPanel;

    private Transform chat_panel;

    private Image arrowBtn;

    private RectTransform chatGroup;

    private Button btnChatSend;

    private InputField chatContent;

    private Button chatBtn;

    /// <summary>
    /// Group number parsed from the sweep button's name in onClickShaoDang. DoSaoDnag sends it
    /// later, possibly after a confirmation panel closes.
    /// </summary>
    private int saodangID;

    /// <summary>
    /// Holds both sender rows and message rows, oldest first, so CreateChatItem can destroy from
    /// the front.
    /// </summary>
    private List<GameObject> chatList;

    private Transform logPanel;

    private Image logArrowImg;

    private Transform logsParent;

    private Button logBtn;

    /// <summary>
    /// Log rows, oldest first. CreteLogItem destroys the front entry once there are more than 20.
    /// </summary>
    private List<GameObject> logList;

    private Transform battleBtnGroup;

    /// <summary>
    /// Vertical distance in local units that MovePanel adds or subtracts on each slide.
    /// </summary>
    public int moveY = 200;

    /// <summary>
    /// chatStat, logStat and MoveStat record whether chat_panel, logPanel and battleBtnGroup are
    /// slid up. Each panel only moves when its flag flips, which keeps up and down moves paired.
    /// </summary>
    private bool chatStat;

    private bool logStat;

    private bool MoveStat;

    private Button btnBattleSet;

    private Button btnJianghu;

    private Button jianghu;

    private Sprite[] myRes;

    /// <summary>
    /// Sprites from Design/SpriteAni keyed by asset name. Barrier configs refer to them by their
    /// icon string, and a missing key throws while the map is built.
    /// </summary>
    private Dictionary<string, Sprite> myResMap = new Dictionary<string, Sprite>();

    /// <summary>
    /// Maps barrier code to the RectTransform of entries created by loadMap. Add throws if the same
    /// code is loaded twice.
    /// </summary>
    private Dictionary<int, RectTransform> mywarMap = new Dictionary<int, RectTransform>();

    private Text chivalrous;

    private Image chivalImage;

    /// <summary>
    /// Transform of the barrier Image last attacked. attackCallBack and updateMap read its att_ani
    /// and instance_count children.
    /// </summary>
    public Transform currentbarrier;

    /// <summary>
    /// Code of that barrier, parsed from its "ins_&lt;code&gt;" name.
    /// </summary>
    private int currentbarrierid;

    /// <summary>
    /// Starts false and only Do sets it true, one second after a SendAttack. The cooldown branch of
    /// OnClickBuilding can therefore attack only after an earlier attack was sent.
    /// </summary>
    private bool canAttack;

    private Transform mapPanel;

    private Transform mapContent;

    private ScrollRect mapscrollView;

    private List<GameObject> myMapList;

    public AudioSource audiosource;

    /// <summary>
    /// Map nodes keyed by number: odd keys use map_2, and even keys use map_1 with a chapter label.
    /// Key j holds barrier codes 10000+(j-1)*3+1 through +3. Each GameObject's name equals its key
    /// so mapContent.Find can locate it.
    /// </summary>
    private Dictionary<int, GameObject> myMap = new Dictionary<int, GameObject>();

    /// <summary>
    /// Fills myResMap from every sprite under Design/SpriteAni. Two sprites sharing a name make
    /// Dictionary.Add throw.
    /// </summary>
    public override void OnLoad()
    {
        this.myRes = Resources.LoadAll<Sprite>("Design/SpriteAni");
        for (int i = 0; i < this.myRes.Length; i++)
        {
            this.myResMap.Add(this.myRes[i].name, this.myRes[i]);
        }
    }

    private void Start()
    {
        // The lists are created here, so CreateChatItem and CreteLogItem depend on Start having
        // run.
        this.chatList = new List<GameObject>();
        this.logList = new List<GameObject>();
        this.myMapList = new List<GameObject>();
        this.chivalrous.text = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("chivalrous") + "%";
        // fillAmount is the chivalrous value divided by 228.57143; for example, 100 gives about
        // 0.4375. setChivalrous repeats the same formula.
        this.chivalImage.fillAmount = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("chivalrous") / 228.57143F;
        // When cangetprofit is 0, the Jianghu button replaces btnJianghu. Both buttons call
        // OnGetJianghuShouyi.
        if (Singleton<GsGameData>.Instance.GameProperty.GetIntValue("cangetprofit") == 0)
        {
            this.jianghu.gameObject.SetActive(true);
            this.btnJianghu.gameObject.SetActive(false);
            this.jianghu.onClick.AddListener(OnGetJianghuShouyi);
        }
        Singleton<GsGameData>.Instance.gamenet.SendWorldChatSwitch();
        // The map is built first because canUnLockMap looks up nodes and "ins_" names that
        // OnMapInit and OnCreateBuilding create.
        this.OnMapInit();
        this.canUnLockMap();

    }

    private void Update()
    {

    }

    /// <summary>
    /// Caches UI nodes by path. If a prefab child is renamed, Find returns null and the chained
    /// GetComponent throws.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        this.myParentPanel = base.transform;
        this.bottomCanvas = GameObject.Find("bottomCanvas").transform;
        this.audiosource = GetComponent<AudioSource>();
        this.infoPanel = myParentPanel.Find("chuangdangContainer/info_panel").transform;
        this.bottomPanel = myParentPanel.Find("chuangdangContainer/info_panel/bottom_info").transform;
        this.chatscrollview = bottomPanel.Find("chat_panel/chat_scrollView").GetComponent<ScrollRect>();
        this.logscrollview = bottomPanel.Find("log_panel/log_scrollView").GetComponent<ScrollRect>();
        this.chivalrous = myParentPanel.Find("chuangdangContainer/info_panel/top_intfo/text").GetComponent<Text>();
        this.chivalImage = myParentPanel.Find("chuangdangContainer/info_panel/top_intfo/xiayi_icon").GetComponent<Image>();
        this.chat_panel = bottomPanel.Find("chat_panel").transform;
        this.arrowBtn = bottomPanel.Find("chat_panel/btn_chat/arrowbtn").GetComponent<Image>();
        this.chatGroup = bottomPanel.Find("chat_panel/chat_scrollView/layoutGroup").GetComponent<RectTransform>();
        this.btnChatSend = bottomPanel.Find("chat_panel/btn_chat_send").GetComponent<Button>();
        this.chatContent = bottomPanel.Find("chat_panel/chat_input").GetComponent<InputField>();
        this.chatBtn = bottomPanel.Find("chat_panel/btn_chat").GetComponent<Button>();
        this.logPanel = bottomPanel.Find("log_panel").transform;
        this.logArrowImg = bottomPanel.Find("log_panel/btn_log/arrowbtn").GetComponent<Image>();
        this.logsParent = bottomPanel.Find("log_panel/log_scrollView/layoutGroup").transform;
        this.logBtn = bottomPanel.Find("log_panel/btn_log").GetComponent<Button>();
        this.logArrowImg.overrideSprite = (Resources.Load("GameImage/BaseRes/head_bg.png") as Sprite);
        this.battleBtnGroup = bottomPanel.Find("battleBtnGroup").transform;
        this.btnBattleSet = battleBtnGroup.Find("btnBattleSet").GetComponent<Button>();
        this.btnJianghu = battleBtnGroup.Find("btnJianghu").GetComponent<Button>();
        this.jianghu = battleBtnGroup.Find("Jianghu").GetComponent<Button>();
        this.chatBtn.onClick.AddListener(OnClickChat);
        this.btnChatSend.onClick.AddListener(OnCreate);
        this.logBtn.onClick.AddListener(OnClickLog);

        this.btnBattleSet.onClick.AddListener(OnShowBattleSetPanel);
        this.btnJianghu.onClick.AddListener(OnGetJianghuShouyi);

        this.mapPanel = myParentPanel.Find("chuangdangContainer/map_panel").transform;
        this.mapContent = mapPanel.Find("scrollview/content").transform;
        this.mapscrollView = mapPanel.Find("scrollview").GetComponent<ScrollRect>();


    }

    /// <summary>
    /// Sends non-empty input as world chat and clears the box. No chat row is added here; rows come
    /// from CreateChatInfoItem.
    /// </summary>
    public void OnCreate()
    {
        if (this.chatContent.text.Length > 0)
        {
            Singleton<GsGameData>.Instance.gamenet.SendWorldChat(this.chatContent.text);
            this.chatContent.text = string.Empty;
        }
    }




    private void OnMapInit()
    {
        int maxId = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode");
        // The indexer throws KeyNotFoundException if maxwarcode has no barrier config.
        zBarrier b = Singleton<GsGameData>.Instance.barrierCfgMap[maxId];
        // Shows one group ahead of the current one when barrierGroupCfgMap has it, otherwise stays
        // on the current group.
        int num = b.groupid + 1;
        if (!Singleton<GsGameData>.Instance.barrierGroupCfgMap.ContainsKey(num))
        {
            num = b.groupid;
        }
        // Creates up to ten nodes counting down from num*2 and stops before key 0. For example,
        // groupid 2 with group 3 configured gives num 3 and keys 6 down to 1. Nodes are parented
        // in descending order, so child 0 holds the highest key, which loadMap relies on.
        for (int i = num * 2; i > num * 2 - 10; i--)
        {
            if (i <= 0)
            {
                break;
            }
            GameObject item;
            if (i % 2 == 0)
            {
                item = (Instantiate(Resources.Load("Prefabs/ChuangDang/map_1")) as GameObject);
                // Integer division makes the label the group number: key 6 shows 3.
                item.transform.Find("zhangjie/Text").GetComponent<Text>().text = ((i + 1) / 2).ToString();
            }
            else
            {
                item = (Instantiate(Resources.Load("Prefabs/ChuangDang/map_2")) as GameObject);
            }
            item.name = i.ToString();
            item.transform.SetParent(this.mapContent, false);
            this.myMap.Add(i, item);
        }
        // The order is lock, barriers, then scroll. OnCreateBuilding may advance maxwarcode, while
        // the scroll target comes from lastwarcode.
        this.OnInitLock(maxId);
        this.OnCreateBuilding();
        int currentbarrierid = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("lastwarcode");
        this.OnViewCurrPoint(currentbarrierid);
    }

    private void OnCreateBuilding()
    {
        int currentbarriernum = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("pass_num");
        int num = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode");
        // If the current barrier's pass target is already met, moves to the next code, except when
        // the code's offset is a multiple of 6; those wait for lockMap and canUnLockMap. Example:
        // maxwarcode 10005 with pass_num 3 of 3 sets pass_num to 0 and maxwarcode to 10006.
        if (currentbarriernum >= Singleton<GsGameData>.Instance.barrierCfgMap[num].pass_num)
        {
            if (num % 10000 % 6 != 0)
            {
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("pass_num", 0);
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("maxwarcode", num + 1);
            }
        }
        foreach (int j in this.myMap.Keys)
        {
            GameObject go = this.myMap[j];
            for (int i = 0; i < 3; i++)
            {
                // For key j = 2, i from 0 to 2 gives codes 10004, 10005 and 10006.
                int code = 10000 + (j - 1) * 3 + i + 1;
                zBarrier ba = Singleton<GsGameData>.Instance.barrierCfgMap[code];
                Transform t = go.transform.Find("instance_" + (i + 1));
                Image pic = t.GetComponent<Image>();
                Debuger.Log(code);
                Debuger.Log(ba.icon);
                pic.sprite = this.myResMap[ba.icon];
                Text name = t.Find("instance_name").GetComponent<Text>();
                name.text = ba.name;

                Transform bg = t.Find("instance_count");
                Text count = bg.Find("count_text").GetComponent<Text>();
                // Every instance shows the same global pass_num, but only the entry equal to
                // maxwarcode has its counter visible.
                count.text = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("pass_num").ToString() + "/" + ba.pass_num;

                if (ba.code == Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode"))
                {
                    bg.gameObject.SetActive(true);
                }
                else
                {
                    bg.gameObject.SetActive(false);
                }
                // Barriers beyond maxwarcode stay gray with no click handler. Setting pic.name
                // renames the reached barrier's GameObject to "ins_<code>", the name
                // OnClickBuilding parses and canUnLockMap searches for.
                if (ba.code > Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode"))
                {
                    pic.color = Color.gray;
                }
                else
                {
                    pic.name = "ins_" + ba.code;
                    EventTriggerListener.Get(pic.gameObject).onClick = OnClickBuilding;
                }
            }
        }
    }

    /// <summary>
    /// Unlocks node key (groupid-1)*2; for example, groupid 3 gives key 4.
    /// </summary>
    private void OnInitLock(int maxId)
    {
        zBarrier b = Singleton<GsGameData>.Instance.barrierCfgMap[maxId];
        int num = b.groupid;
        UnLock(((num - 1) * 2));
    }

    /// <summary>
    /// Swaps the lock icon for the unlocked one and wires the sweep button, appending
    /// "_&lt;level/2&gt;" to its name for onClickShaoDang to parse. Level 4 gives "saodang_2". Keys
    /// with no loaded node are ignored.
    /// </summary>
    private void UnLock(int level)
    {
        Debuger.Log("level:" + level);
        if (this.myMap.ContainsKey(level))
        {
            GameObject item = this.myMap[level];
            int levelint = level / 2;
            Image l = item.transform.Find("lock/lock").GetComponent<Image>();
            l.gameObject.SetActive(false);
            Image un = item.transform.Find("lock/unlock").GetComponent<Image>();
            un.gameObject.SetActive(true);
            Image sd = un.transform.Find("saodang").GetComponent<Image>();
            sd.gameObject.name = sd.gameObject.name + "_" + levelint;
            EventTriggerListener.Get(sd.gameObject).onClick = onClickShaoDang;
            // Unlocking level 2 requests guide gift 50 if that guide is not yet in guideList.
            if (levelint == 1 && !Singleton<GsGameData>.Instance.guideList.Contains("50"))
            {
                Singleton<GsGameData>.Instance.gamenet.sendGetGuideGift(50, 0);
            }
        }
    }

    public void OnClickBuilding(GameObject go)
    {

        // The name is "ins_<code>", so name[1] is the barrier code.
        string[] name = go.name.Split('_');
        Debuger.Log("OnClickBuilding" + int.Parse(name[1]));
        // With a battle object present, clicking a different barrier is refused while that battle
        // is unfinished. Otherwise the battle view is shown, and a new attack needs the battle
        // over, at least 5 chivalrous, and the cooldown elapsed.
        if (Singleton<GsGameData>.Instance.atkObj != null)
        {

            GsBattle gs = Singleton<GsGameData>.Instance.atkObj.GetComponent<GsBattle>();
            if (int.Parse(name[1]) != currentbarrierid && !gs.isOver)
            {
                Singleton<UIManager>.Instance.ShowMessage("上一场战斗还在持续着....");
                return;
            }
            gs.Show();
            if (gs.isOver)
            {

                if (Singleton<GsGameData>.Instance.GameProperty.GetIntValue("chivalrous") < 5)
                {
                    Singleton<UIManager>.Instance.ShowMessage("侠义值不够,你该休息了,明日再来吧!");
                    return;
                }
                if (canAttack)
                {
                    this.canAttack = false;
                    // attackCallBack reads currentbarrier, so both fields are set before the
                    // request is sent.
                    this.currentbarrier = go.transform;
                    this.currentbarrierid = int.Parse(name[1]);
                    Singleton<GsGameData>.Instance.gamenet.SendAttack(int.Parse(name[1]), attackCallBack);
                    Invoke("Do", 1f);
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowMessage("战斗冷却中。。。");
                }


            }
            return;
        }
        // Without a battle object, the attack is sent with no chivalrous or cooldown check.
        this.currentbarrier = go.transform;
        this.currentbarrierid = int.Parse(name[1]);
        Singleton<GsGameData>.Instance.gamenet.SendAttack(int.Parse(name[1]), attackCallBack);
        Invoke("Do", 1f);



    }

    /// <summary>
    /// CancelInvoke drops any other pending Do calls, so overlapping one-second timers collapse
    /// into this one.
    /// </summary>
    public void Do()
    {
        canAttack = true;
        CancelInvoke("Do");
    }

    /// <summary>
    /// Scrolls to a fixed content offset chosen by the code's place in its six-code group. The
    /// offset (barri-10000)%6 indexes the first table when more than four nodes exist, otherwise
    /// the second. Example: 10008 gives index 2, so 5208 or 5781. Codes below 10000 give a negative
    /// index and throw.
    /// </summary>
    public void OnViewCurrPoint(int barri)
    {
        Debuger.Log("currentbarriID:" + barri);
        float[] num = { 3593f, 6253f, 5208f, 4638f, 4068f, 3593f };
        float[] num1 = { 3577f, 5781f, 5781f, 5201f, 4621f, 4157f };
        int num2 = barri - 10000;
        if (myMap.Count > 4)
        {
            this.mapContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, num[num2 % 6]);
        }
        else
        {
            this.mapContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, num1[num2 % 6]);
        }

    }

    private bool updatenextBarrier()
    {
        // pass_num reset and maxwarcode increment happen on every call, even when false is
        // returned.
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("pass_num", 0);
        int maxwarcode = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode");
        maxwarcode++;
        Singleton<GsGameData>.Instance.GameProperty.SetIntValue("maxwarcode", maxwarcode);
        // Finds the node and slot of the new code. Code 10007 gives node (7-1)/3+1 = 3 and
        // instance_1, and 10009 has remainder 0 and so uses instance_3.
        int index = (maxwarcode - 10000 - 1) / 3 + 1;
        // Only codes up to 10600 get their map entry refreshed. Above that, true is returned with
        // no UI change, and false means no node is loaded for the new code.
        if (myMap.ContainsKey(index) && maxwarcode <= 10600)
        {
            int num;
            if ((maxwarcode - 10000) % 3 == 0)
            {
                num = 3;
            }
            else
            {
                num = (maxwarcode - 10000) % 3;
            }
            zBarrier barriercfg = Singleton<GsGameData>.Instance.barrierCfgMap[maxwarcode];
            Transform t = this.mapContent.Find(index.ToString());
            Transform instance = t.Find("instance_" + num);
            Image pic = instance.GetComponent<Image>();
            Transform bg = instance.Find("instance_count");
            Text count = bg.Find("count_text").GetComponent<Text>();
            count.text = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("pass_num").ToString() + "/" + barriercfg.pass_num;

            bg.gameObject.SetActive(true);
            pic.color = Color.white;
            pic.name = "ins_" + maxwarcode;
            EventTriggerListener.Get(pic.gameObject).onClick = this.OnClickBuilding;
            return true;
        }
        else if (myMap.ContainsKey(index) && maxwarcode > 10600)
        {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Counts a pass only when currentbarrier is the frontier maxwarcode. Example with target 3 and
    /// pass_num 2: on 10005, tem 3 hides the counter and updatenextBarrier moves to 10006 with
    /// pass_num 0. On 10006, pass_num is stored as 3 and the frontier stays, leaving the group step
    /// to canUnLockMap.
    /// </summary>
    public void updateMap()
    {
        zBarrier barriercfg = Singleton<GsGameData>.Instance.barrierCfgMap[this.currentbarrierid];
        Transform instance = this.currentbarrier;
        Transform bg = instance.Find("instance_count");
        Text count = bg.Find("count_text").GetComponent<Text>();
        if (this.currentbarrierid == Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode"))
        {
            int tem = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("pass_num");
            tem += 1;
            if (tem < barriercfg.pass_num)
            {
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("pass_num", tem);
                count.text = tem.ToString() + "/" + barriercfg.pass_num;
            }
            if (tem >= barriercfg.pass_num && (this.currentbarrierid - 10000) % 6 != 0)
            {
                bg.gameObject.SetActive(false);
                this.updatenextBarrier();

            }
            if (tem >= barriercfg.pass_num && (this.currentbarrierid - 10000) % 6 == 0)
            {
                Singleton<GsGameData>.Instance.GameProperty.SetIntValue("pass_num", tem);
                bg.gameObject.SetActive(false);
            }
        }

    }



    /// <summary>
    /// Hides the infoPanel on node (groupid-1)*2 of the current maxwarcode's group and zeroes the
    /// three type counters that lockMap compares. Nothing changes if that node is not loaded.
    /// </summary>
    private void changeInfoPanel()
    {

        int maxwarcode = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode");
        zBarrier b = Singleton<GsGameData>.Instance.barrierCfgMap[maxwarcode];
        int num = (b.groupid - 1) * 2;
        int groupid = b.groupid * 2;
        if (this.myMap.ContainsKey(num))
        {
            GameObject go = this.myMap[num];
            Transform info = go.transform.Find("infoPanel");
            info.gameObject.SetActive(false);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("type1num", 0);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("type2num", 0);
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("type3num", 0);
        }
    }


    /// <summary>
    /// When lockMap passes, hides the finished barrier's counter and advances maxwarcode. If that
    /// succeeds, it unlocks node groupid*2 using the group read before advancing, resets the
    /// counters, loads two nodes and scrolls to the new code. Returns true whenever lockMap passed,
    /// even if updatenextBarrier returned false.
    /// </summary>
    public bool canUnLockMap()
    {


        int maxwarcode = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode");
        zBarrier b = Singleton<GsGameData>.Instance.barrierCfgMap[maxwarcode];
        if (lockMap())
        {
            int index = (maxwarcode - 10000 - 1) / 3 + 1;
            Transform t = this.mapContent.Find(index.ToString());
            // Finding the barrier depends on OnCreateBuilding or updatenextBarrier having renamed
            // it "ins_<code>"; otherwise build is null.
            Transform build = t.Find("ins_" + maxwarcode);
            Transform bg = build.Find("instance_count");
            bg.gameObject.SetActive(false);
            if (updatenextBarrier())
            {
                UnLock(b.groupid * 2);
                // Runs after maxwarcode has advanced, so it uses the group of the new code.
                changeInfoPanel();
                loadMap();
                OnViewCurrPoint(maxwarcode + 1);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only on a code whose offset is a multiple of 6, with pass_num at its target and all
    /// three type counters at the group config's minimums. Example: 10012 with pass_num 2 of 3
    /// returns false before the counters are read.
    /// </summary>
    private bool lockMap()
    {
        int maxwarcode = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode");
        zBarrier b = Singleton<GsGameData>.Instance.barrierCfgMap[maxwarcode];
        if ((maxwarcode - 10000) % 6 == 0)
        {
            int passnum = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("pass_num");
            if (passnum < b.pass_num)
            {
                return false;
            }
            int tyep1num = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("type1num");
            int type2num = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("type2num");
            int type3num = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("type3num");
            zBarrierCfg barriergroup = Singleton<GsGameData>.Instance.barrierGroupCfgMap[b.groupid];
            if (tyep1num >= barriergroup.type1num && type2num >= barriergroup.type2num && type3num >= barriergroup.type3num)
            {
                return true;
            }
        }
        return false;
    }

    private void loadMap()
    {
        // Child 0 holds the highest key because OnMapInit parents in descending order and new
        // nodes are moved to first sibling.
        int maxId = int.Parse(this.mapContent.GetChild(0).name);
        int maxGroup = (maxId + 2) / 2;
        // For maxId 10: maxGroup is 6 and code starts at 31. Key 11 (map_2) gets codes 10031 to
        // 10033, and key 12 (map_1 labeled 6) gets 10034 to 10036.
        int code = maxId * 3 + 1;
        // Loads nothing if group maxGroup has no config.
        if (Singleton<GsGameData>.Instance.barrierGroupCfgMap.ContainsKey(maxGroup))
        {
            for (int i = 1; i < 3; i++)
            {
                GameObject item;
                if (i == 1)
                {
                    item = (Instantiate(Resources.Load("Prefabs/ChuangDang/map_2")) as GameObject);
                }
                else
                {
                    item = (Instantiate(Resources.Load("Prefabs/ChuangDang/map_1")) as GameObject);
                    item.transform.Find("zhangjie/Text").GetComponent<Text>().text = maxGroup.ToString();
                }
                item.name = (maxId + i).ToString();
                for (int j = 0; j < 3; j++)
                {
                    zBarrier ba = Singleton<GsGameData>.Instance.barrierCfgMap[10000 + code];
                    Transform tran = item.transform.Find("instance_" + (j + 1));
                    Image pic = tran.GetComponent<Image>();
                    pic.sprite = this.myResMap[ba.icon];
                    Text name = tran.Find("instance_name").GetComponent<Text>();
                    name.text = ba.name;
                    Transform bg = tran.Find("instance_count"); ;
                    bg.gameObject.SetActive(false);
                    // New barriers start gray with hidden counters and no click handler;
                    // updatenextBarrier enables them once maxwarcode reaches them.
                    pic.color = Color.gray;
                    this.mywarMap.Add(ba.code, tran.GetComponent<RectTransform>());
                    code++;
                }

                item.transform.SetParent(this.mapContent, false);
                item.transform.SetAsFirstSibling() ;
                this.myMap.Add(maxId + i, item);
            }
            // Drops the two oldest nodes so the window stays at ten. For example, maxGroup 6 adds
            // keys 11 and 12 and removes 1 and 2.
            if (this.myMap.ContainsKey(maxGroup * 2 - 11))
            {
                Destroy(this.myMap[maxGroup * 2 - 11]);
                Destroy(this.myMap[maxGroup * 2 - 10]);
                this.myMap.Remove(maxGroup * 2 - 11);
                this.myMap.Remove(maxGroup * 2 - 10);
            }

        }
    }

    private void SetLevel(int level)
    {

    }

    /// <summary>
    /// Adds a sender row named "chat_&lt;name&gt;" for OnClickItem to parse, then the message row
    /// through CreateChatItem with an empty prefix, so each message adds two entries to chatList.
    /// </summary>
    public void CreateChatInfoItem(string name, int vip, int level, string org, string msg)
    {
        GameObject item = (Instantiate(Resources.Load("Prefabs/ChatInfo")) as GameObject);
        item.transform.SetParent(this.chatGroup, false);
        item.name = "chat_" + name;
        EventTriggerListener.Get(item).onClick = this.OnClickItem;
        Image vipimg = item.transform.Find("vip").GetComponent<Image>();
        if (vip <= 3)
        {
            vipimg.sprite = this.vipImages[0];
        }
        else if (vip <= 6)
        {
            vipimg.sprite = this.vipImages[1];
        }
        else if (vip <= 9)
        {
            vipimg.sprite = this.vipImages[2];
        }
        else
        {
            vipimg.sprite = this.vipImages[3];
        }
        string viptxt = vip.ToString();
        // VIP 10 shows ":" instead of the number.
        viptxt = vip == 10 ? ":" : viptxt;
        Text viptext = item.transform.Find("vip/text").GetComponent<Text>();
        viptext.text = viptxt;
        Image levelimg = item.transform.Find("level").GetComponent<Image>();
        levelimg.sprite = this.levelImages[level - 1];
        Text guildtext = item.transform.Find("guild").GetComponent<Text>();
        guildtext.text = " " + name + " :";
        this.chatList.Add(item);
        CreateChatItem(string.Empty, msg);
    }

    /// <summary>
    /// The part after "chat_" is the sender. Clicking another player's row opens an alert whose
    /// callback sends the friend request.
    /// </summary>
    public void OnClickItem(GameObject go)
    {
        string[] str = go.name.Split('_');
        if (str[1] != Singleton<GsGameData>.Instance.GameProperty.GetStringValue("nickname"))
        {
            Singleton<UIManager>.Instance.ShowAlertView("是否加" + str[1] + "为好友", "请求", (GameObject b) =>
            {
                Singleton<GsGameData>.Instance.gamenet.sendAddfriend(str[1]);
                return;
            });
        }
    }

    /// <summary>
    /// Adds the row and sets verticalNormalizedPosition to 0, the bottom of the scroll view. Once
    /// the list holds more than 20 entries, it destroys the oldest one.
    /// </summary>
    public void CreateChatItem(string name, string content)
    {
        GameObject item = (Instantiate(Resources.Load("Prefabs/ChatItem")) as GameObject);
        item.transform.SetParent(this.chatGroup, false);
        Text text = item.GetComponent<Text>();
        text.text = name + content;
        this.chatscrollview.verticalNormalizedPosition = 0f;
        this.chatList.Add(item);
        if (chatList.Count > 20)
        {
            Destroy(this.chatList[0]);
            this.chatList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Passed to SendAttack. It shows the att_ani child of the attacked barrier and refreshes the
    /// chivalrous display.
    /// </summary>
    private void attackCallBack()
    {
        Transform m = currentbarrier.Find("att_ani");

        m.gameObject.SetActive(true);
        this.setChivalrous();
    }

    public void setChivalrous()
    {
        this.chivalrous.text = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("chivalrous") + "%";
        this.chivalImage.fillAmount = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("chivalrous") / 228.57143F;
    }

    /// <summary>
    /// Follows the CreateChatItem pattern: append, scroll to bottom, drop one oldest row past 20.
    /// </summary>
    public void CreteLogItem(string log)
    {
        GameObject item = (Instantiate(Resources.Load("Prefabs/LogItem")) as GameObject);
        item.transform.SetParent(this.logsParent, false);
        Text text = item.GetComponent<Text>();
        text.text = log;
        this.logscrollview.verticalNormalizedPosition = 0f;
        this.logList.Add(item);
        if (logList.Count > 20)
        {
            Destroy(this.logList[0]);
            this.logList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Closing chat also lowers the log and button group if they are up. Opening chat raises the
    /// button group but leaves the log down. Example: with everything up, a chat click lowers all
    /// three and flips both arrows.
    /// </summary>
    public void OnClickChat()
    {
        if (this.chatStat)
        {
            this.chatStat = false;
            if (this.logStat)
            {
                this.logStat = false;
                MovePanel(this.logPanel, false);
                this.ChangeLogArrow();
            }
            this.MovePanel(this.chat_panel, false);
            if (this.MoveStat)
            {
                this.MoveStat = false;
                this.MovePanel(this.battleBtnGroup, false);
            }
            this.ChangeChatArrow();
        }
        else
        {
            this.chatStat = true;
            this.MovePanel(this.chat_panel, true);
            if (!this.MoveStat)
            {
                this.MoveStat = true;
                this.MovePanel(this.battleBtnGroup, true);
            }
            this.ChangeChatArrow();
        }
    }

    /// <summary>
    /// Opening the log first raises chat if needed, so the log never shows without chat. Closing
    /// the log leaves chat and the buttons up.
    /// </summary>
    public void OnClickLog()
    {
        if (this.logStat)
        {
            this.logStat = false;
            MovePanel(this.logPanel, false);
        }
        else
        {
            if (!this.chatStat)
            {
                this.chatStat = true;
                this.MovePanel(this.chat_panel, true);
                this.ChangeChatArrow();
            }
            this.logStat = true;
            MovePanel(this.logPanel, true);
            if (!this.MoveStat)
            {
                this.MoveStat = true;
                this.MovePanel(this.battleBtnGroup, true);
            }

        }
        this.ChangeLogArrow();
    }


    /// <summary>
    /// Flips the arrow by negating its y scale. It is called once per chat slide so the arrow
    /// tracks chatStat.
    /// </summary>
    private void ChangeChatArrow()
    {
        this.arrowBtn.transform.localScale = new Vector3(1f, this.arrowBtn.transform.localScale.y * -1f, 1f);
    }

    private void ChangeLogArrow()
    {
        this.logArrowImg.transform.localScale = new Vector3(1f, this.logArrowImg.transform.localScale.y * -1f, 1f);
    }

    /// <summary>
    /// dir true moves the panel up by moveY, false moves it down.
    /// </summary>
    private void MovePanel(Transform form, bool dir)
    {
        int num = 1;
        if (dir)
        {
            num = 1;
        }
        else
        {
            num = -1;
        }
        // Each call moves the panel by moveY up or down over half a second from where the previous
        // move ends (a move still running is finished first). Calls must alternate direction to
        // stay balanced.
        form.DOKill(true);
        form.DOLocalMove(new Vector3(form.localPosition.x, form.localPosition.y + this.moveY * num, form.localPosition.z), 0.5f, false).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Shows loading and creates a new battle settings panel under bottomCanvas on every click.
    /// </summary>
    public void OnShowBattleSetPanel()
    {
        Singleton<UIManager>.Instance.startLoading();
        GameObject go = (Instantiate(Resources.Load("Prefabs/ChuangDang/battle_set_panel")) as GameObject);
        Transform tr = GameObject.Find("bottomCanvas").transform;
        go.transform.SetParent(tr, false);
    }

    public void OnGetJianghuShouyi()
    {
        Debuger.Log("获取收益");
        Singleton<GsGameData>.Instance.gamenet.SendGetProfit();
        this.jianghu.gameObject.SetActive(true);
        this.btnJianghu.gameObject.SetActive(false);
        // Removing listeners before re-adding keeps a single handler however often this runs.
        this.jianghu.onClick.RemoveAllListeners();
        this.jianghu.onClick.AddListener(OnGetJianghuShouyi);

    }
    public void onClickShaoDang(GameObject go)
    {
        string[] name = go.name.Split('_');
        Debuger.Log("GroundId:" + name[1]);
        // The sweep cost is 20+5*quickfightnum; quickfightnum 2 costs 30.
        int tem1 = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("quickfightnum");
        this.saodangID = int.Parse(name[1]);
        Debuger.Log("Tips_CostAcer:" + Singleton<Config>.Instance.Tips_CostAcer);
        if (Singleton<Config>.Instance.Tips_CostAcer)
        {
            GameObject tips = (Instantiate(Resources.Load("Prefabs/Base/tips_panel")) as GameObject);
            tips.transform.SetParent(this.bottomCanvas, false);
            TipsPanel tipspanel = tips.GetComponent<TipsPanel>();
            // When Tips_CostAcer is set, a confirmation panel shows the cost and calls DoSaoDnag
            // on confirm.
            tipspanel.onInit(TipsPanel.TipPanel.CostAcer, DoSaoDnag, 20 + 5 * tem1, string.Empty);
        }
        else
        {
            DoSaoDnag();
        }
    }

    public void DoSaoDnag()
    {
        int tem1 = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("quickfightnum");
        int tem = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
        // The check is strict, so acer 30 against a cost of 30 is refused.
        if (tem > 20 + 5 * tem1)
        {
            Singleton<UIManager>.Instance.TestShowMessage(this.transform, "花费" + (20 + 5 * tem1) + "元宝");
            Singleton<GsGameData>.Instance.gamenet.SendGetquickAttack(this.saodangID);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowMessage("元宝不足，请充值");
        }
    }

    /// <summary>
    /// Tries the chuangdang_panel tutorial each time the page becomes active.
    /// </summary>
    private void OnEnable()
    {
        Singleton<TutorialManager>.Instance.tryGuide("chuangdang_panel");
    }


    /// <summary>
    /// Unloads unreferenced assets each time the page is hidden.
    /// </summary>
    private void OnDisable()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Clears and nulls both row lists; any later CreateChatItem or CreteLogItem call would throw.
    /// </summary>
    public override void OnDestory()
    {
        this.chatList.Clear();
        this.chatList = null;
        this.logList.Clear();
        this.logList = null;
    }
}
