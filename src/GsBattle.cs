/*
 * Replays a battle that arrives fully computed in JSON, inside a UI form. OnInit takes the battle
 * JSON and a barrier code, lays out the map tiles, spawns one animated member per combatant and
 * splits the battle log into '@'-separated records. PlayNum plays one record at a time and
 * dispatches on the record's first field to a handler. The handler, or the animation callback it
 * passes on, calls PlayNum(count) again, so records play strictly one after another. After the
 * last record, showResult writes the outcome and rewards, applies experience and levels, and sets
 * isOver back to true. The Log* methods write text lines to the ChuangDangPage before the matching
 * animation, each gated by flags in atkSetList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using Assets.Scripts.Game.Framework;
using DG.Tweening;

/// <summary>
/// Holds the state of one battle at a time: the grid, the spawned members, the parsed records and
/// the rewards. isOver keeps a second replay from starting while one runs.
/// </summary>
public class GsBattle : GsUIForm
{
    
    /// <summary>
    /// Local positions of the 5x5 battle grid, indexed [x, y] with x as the column. OnPosInit fills
    /// it for each battle, and OnMove reads it to turn the grid coordinates in a move record into
    /// the position handed to a member.
    /// </summary>
    private GsBattle.MyPoint[,] memberPos = new MyPoint[5, 5];

    /// <summary>
    /// 用于存储地图
    /// </summary>
    private List<GameObject> mapItem = new List<GameObject>();
    /// <summary>
    /// 用于记录此次战斗成员
    /// </summary>
    private Dictionary<int,GsAttackMember> atkMemberMap = new Dictionary<int,GsAttackMember>();
    /// <summary>
    /// 英雄专属
    /// </summary>
    private Dictionary<int, zTerm> termMap = new Dictionary<int,zTerm>();
    /// <summary>
    /// Close button image; its click runs OnClickClose.
    /// </summary>
    private Image btnClose;
    /// <summary>
    /// The 25 grid cell transforms. Entry i of the map string places its tile under myTrans[i].
    /// </summary>
    private Transform[] myTrans;
    /// <summary>
    /// 创当页
    /// </summary>
    private ChuangDangPage scrip;
    /// <summary>
    /// 战斗是否结束
    /// </summary>
    public bool isOver = true;
 
    /// <summary>
    /// Bottom-canvas mask, shown while this form is enabled and hidden when it is disabled.
    /// </summary>
    private Transform mask;

    /// <summary>
    /// 战场
    /// </summary>
    private Transform itemPanel;
    /// <summary>
    /// 我方阵容
    /// </summary>
    private Transform myPanel;
    /// <summary>
    /// Barrier code of the battle being replayed; isMaxGround looks it up in barrierCfgMap.
    /// </summary>
    private int currId;
    /// <summary>
    /// Per-member experience results, applied to memberMap in showResult.
    /// </summary>
    private JsonData expinfo;
    /// <summary>
    /// Total reported by expLog.
    /// </summary>
    private int exp;
    /// <summary>
    /// Total reported by silverLog.
    /// </summary>
    private int silver;
    /// <summary>
    /// Read from warlog 'canAddequipment' and 0 when that key is missing. Above 0, drop records add
    /// equipment; nonzero, elistLog lists the items; zero, elistLog reports a full bag instead.
    /// </summary>
    private int canAddequip;
    /// <summary>
    /// Prop drops listed by plistLog.
    /// </summary>
    private JsonData plistlist;
    /// <summary>
    /// Equipment drops. OnMyDrop reads one entry by index, and elistLog lists all of them.
    /// </summary>
    private JsonData elistlist;
    /// <summary>
    /// 1 means victory. Any other value takes the defeat branches in showResult and ResultLog.
    /// </summary>
    private int isWin;

    /// <summary>
    /// Main Camera audio. It is paused for the length of the battle and resumed in OnDisable when
    /// the background music switch is on.
    /// </summary>
    private AudioSource cameraSource;
    /// <summary>
    /// Audio sources on this object. Index 0 carries the looping battle background and index 1 the
    /// attack, skill and result effects, so at least two are expected.
    /// </summary>
    private AudioSource[] audiosources;

    /// <summary>
    /// Result panels, hidden at the start of each battle and when the form is closed.
    /// </summary>
    private Transform win_panel;
    private Transform failure_panel;
    private AnimatorStateInfo animatorInfo;

    #region
    /// <summary>
    /// Set by isMaxGround when a battle starts and again after the result has been applied.
    /// </summary>
    private bool ismaxground;
    /// <summary>
    /// Records of the current battle, split from the warlog string and played in order by PlayNum.
    /// </summary>
    private string[] logs;
    /// <summary>
    /// Index of the next record. PlayNum increments it before dispatching, so any callback that
    /// calls PlayNum(count) moves on to the following record.
    /// </summary>
    private int count;

    //技能日志使用变量
    private string fanji;
    private string skillname;
    private int skillquality;
    #endregion
   /// <summary>
    /// buff效果翻译
   /// </summary>
   private static Dictionary<string, int> ba;
    private void Start()
    {
    }
    
    /// <summary>
    /// Resolves scene objects once: the Main Camera audio, the bottom mask, the ChuangDangPage
    /// form, the close button, the two result panels and the 25 grid cells. UIManager must already
    /// hold chuangdang_panel here, because the dictionary lookup throws on a missing key.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        
        // GameObject.Find returns null for a missing or inactive object, so both paths must exist
        // and be active when Awake runs, or the chained call throws.
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
        mask = GameObject.Find("bottomCanvas/bottom_panel/bottom_main/mask").transform;
        myTrans = new Transform[25];
        // Later Find calls search this form's own children by relative path.
        myParentPanel = transform;
        this.scrip = Singleton<UIManager>.Instance.UIFormMap["chuangdang_panel"].GetComponent<ChuangDangPage>();
        btnClose = myParentPanel.Find("btnClose").GetComponent<Image>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClickClose;

        itemPanel = myParentPanel.Find("itemPanel");
        win_panel = myParentPanel.Find("warResult/winner");
        failure_panel = myParentPanel.Find("warResult/failurer");

        // Cell names start at 1, so index i maps to img_bg_(i+1): index 0 is img_bg_1 and index 24
        // is img_bg_25.
        for (int i = 0; i < 25; i++)
        {
            myTrans[i] = myParentPanel.Find("itemPanel/img_bg_"+(i+1));
        }

        // Source order follows the order of components on the object, which decides which source
        // is index 0 and which is index 1.
        audiosources = GetComponents<AudioSource>();
    }
    /// <summary>
    /// 战斗结束时，清理这次战斗所用数据
    /// </summary>
    public void ClearAttackData()
    {
        //清理攻击成员
        foreach (int i in atkMemberMap.Keys)
        {
            // Each remaining member is told to die before the maps are emptied, so prefabs spawned
            // for the last battle get their death handling instead of being dropped silently.
            atkMemberMap[i].OnDie();
        }
        atkMemberMap.Clear();
        // termMap must be empty before OnInit adds terms with Dictionary.Add, which throws on a No
        // that is already present.
        termMap.Clear();

        Resources.UnloadUnusedAssets();//刚开始没加，结果会崩溃。stackoverflow
    }
    /// <summary>
    /// OnInit之前确定开始状态
    /// </summary>
    /// <param name="json"></param>
    /// <param name="code"></param>
    public void OnInit(JsonData json,int code)
    {
       
        // A false isOver means a replay is still running, so the call returns without touching it
        // rather than mixing two logs.
        if (!this.isOver )
            return;

        // Result panels from the previous battle are hidden before the new replay begins.
        if(this.win_panel.gameObject.activeInHierarchy)
        {
            win_panel.transform.gameObject.SetActive(false);
        }

        if(failure_panel.gameObject.activeInHierarchy)
        {
            failure_panel.gameObject.SetActive(false);
        }

        // Any leftover effect on source 1 stops, and the battle background starts looping on
        // source 0.
        Singleton<SoundManager>.Instance.stopPlayAudio(this.audiosources[1]);
        Singleton<SoundManager>.Instance.playAudio(this.audiosources[0], "attack_back", 1, true);
        //暂停镜头切换音效
        Singleton<SoundManager>.Instance.pausePlayAudio(this.cameraSource);

        // Members and terms from the previous battle are cleared before the code is checked. An
        // unknown code therefore leaves no members, while the old map tiles stay until a known
        // code rebuilds the map.
        ClearAttackData();
        // Only a code present in barrierCfgMap starts a battle; otherwise isOver stays true and
        // nothing plays.
        if (Singleton<GsGameData>.Instance.barrierCfgMap.ContainsKey(code))
        {
            isOver = false;//战斗中
            
            currId = code;
            zBarrier cfg = Singleton<GsGameData>.Instance.barrierCfgMap[code];

            // Tiles are built from the barrier config's map string, not from the warlog.
            OnInitAttackMap(cfg.mapconfig);
            ismaxground = isMaxGround();
            // Reads the nested warlog object: 'term' holds combatants, 'warlog' holds the record
            // string, and the other keys are rewards. LitJson's int casts throw if a value holds
            // another type, and indexing a missing key throws.
            JsonData warlog = json["warlog"];
            JsonData _termlist =warlog["term"];
            string _attlog =(string)warlog["warlog"];
            exp =(int)warlog["exp"];
            expinfo = warlog["expinfo"];
            silver =(int)warlog["silver"];
            isWin =(int)warlog["isWin"];
            // Reset before reading, so a missing canAddequipment key gives 0 rather than the
            // previous battle's value.
            elistlist = null;
            plistlist = null;
            canAddequip = 0;
            // LitJson's JsonData implements IDictionary, so Contains tests for the key without the
            // exception that indexing a missing key raises.
            if(((IDictionary)warlog).Contains("canAddequipment"))
            {
                canAddequip = (int)warlog["canAddequipment"];
            }
            elistlist = warlog["elist"];
            plistlist = warlog["plist"];
            // Each array entry becomes a zTerm keyed by No. A No that appears twice in the array
            // makes termMap.Add throw.
            for (int i = 0; i < _termlist.Count; i++)
            {
                zTerm t = new zTerm()
                {
                    No = (int)_termlist[i]["No"],
                    code = (int)_termlist[i]["code"],
                    hp = (int)_termlist[i]["hp"],
                    mp = (int)_termlist[i]["mp"],
                    type = (string)_termlist[i]["type"],
                    x = (int)_termlist[i]["x"],
                    y = (int)_termlist[i]["y"],
                    weapontype = (int)_termlist[i]["weapontype"],//武器类型 
                };
                termMap.Add(t.No, t);
            }

            // Order matters here. termMap is complete before OnInitMember spawns one member per
            // term, and memberPos is filled before any move record reads it. ParseLog comes last
            // because it starts playing records against those members.
            ismaxground = isMaxGround();
            OnPosInit();
            OnInitMember();
            ParseLog(_attlog);

        }
    }
    /// <summary>
    /// Compares the group of the current barrier with the group of the barrier whose code is stored
    /// in GameProperty under maxwarcode, and returns true when they match. currId must already be
    /// set, and both codes must be keys of barrierCfgMap.
    /// </summary>
    public bool isMaxGround()
    {
        zBarrier tempcfg = Singleton<GsGameData>.Instance.barrierCfgMap[this.currId];
        int temp = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("maxwarcode");
        zBarrier maxcfg = Singleton<GsGameData>.Instance.barrierCfgMap[temp];
        if (tempcfg.groupid == maxcfg.groupid)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// 英雄位置盒子，用于英雄定位
    /// </summary>
    private void OnPosInit()
    {
        // The top-left cell sits at (-400, 400) with 200 units between cells, so x moves right and
        // y moves down. Cell [2, 1] gets (-400 + 400, 400 - 200) = (0, 200), and cell [4, 4] gets
        // (400, -400).
        int orignX = -400;
        int orignY = 400;
        for (int y = 0; y < 5; y++)
        {
            for (int x = 0; x < 5; x++)
            {
                // A new MyPoint is created for every cell in each battle, so positions never carry
                // over between battles.
                MyPoint point = new MyPoint();
                point.x = orignX + (x * 200);
                point.y = orignY - (y * 200);
                memberPos[x, y] = point;
            }

        }
    }


    /// <summary>
    /// 我方英雄
    /// </summary>
    private void OnInitMember()
    {

        GameObject item;
        // One battleItem prefab is loaded and instantiated for each term. The member's OnInit
        // receives the battlefield panel and its term, and the member is stored under the same No
        // the log records use.
        foreach (zTerm t in termMap.Values)
        {

            item = Instantiate(Resources.Load("Prefabs/Attack/battleItem")) as GameObject;
            GsAttackMember atkmember = item.GetComponent<GsAttackMember>();
            atkmember.OnInit(this.itemPanel, t);
            
            atkMemberMap.Add(t.No, atkmember);

        }

    }

    /// <summary>
    /// 战斗地图初始化
    /// </summary>
    /// <param name="mapstr"></param>
    private void OnInitAttackMap(string mapstr)
    {
        // Old tiles are destroyed first so the new map starts from empty cells.
        ClearMapItem();
        // The map string is a comma list with one entry per cell in cell order. For '0,3,0' only
        // cell 1 gets battle_map_3. int.Parse throws on a non-numeric entry, and the string is
        // expected to hold at most 25 entries, one per grid cell.
        string[] mapData = mapstr.Split(',');
        for (int i = 0; i < mapData.Length; i++)
        {
            int id = int.Parse(mapData[i]);
            // Ids 1 to 6 select a tile prefab. 0, negative or larger ids leave the cell empty.
            if (id > 0 && id <= 6)
            {
                GameObject item = Instantiate(Resources.Load("Prefabs/Attack/battle_map_" + id)) as GameObject;
                // SetParent with worldPositionStays false keeps the prefab's local layout relative
                // to its cell.
                item.transform.SetParent(this.myTrans[i], false);
                this.mapItem.Add(item);
            }
        }
    }


    
    private void ParseLog(string str)
    {
        // The cursor is reset before splitting, so every battle starts at record 0.
        logs = null;
        count = 0;

        // The log is a list of records joined by '@', and empty records are dropped.
        // "m,1,2,3@@o,4" gives two records, and an empty log goes straight to the result.
        logs = str.Split(new char[] { '@' }, System.StringSplitOptions.RemoveEmptyEntries);
        // Plays only the first record; every later record is started by a handler calling PlayNum
        // again.
        PlayNum(count);
    }
    /// <summary>
    /// Plays the record at _index, or ends the battle when _index equals the record count. Each
    /// record is split on commas with empty fields dropped, and the first field selects the
    /// handler. Because the handler or its animation callback calls PlayNum(count) again, the
    /// replay is a chain of callbacks rather than a loop. For 'm,7,2,1', member 7 moves to cell [2,
    /// 1], and its move completion plays the next record.
    /// </summary>
    private void PlayNum(int _index)
    {
        // End of the replay: the page's att_ani child under currentbarrier is hidden, results are
        // shown, and isOver goes back to true so a new OnInit is accepted.
        if (_index == logs.Length)//一场战斗结束
        {
            Transform attanim = scrip.currentbarrier.Find("att_ani");
            attanim.gameObject.SetActive(false);

            showResult();
            
            isOver = true;//战斗结束
           Resources.UnloadUnusedAssets();
           return;
        }
        Debuger.Log("PlayNum:" + logs[_index]);
        string str = logs[_index];
        // Empty fields are dropped, so a record like 'a,1,,2' has its later fields shifted one
        // place to the left.
        string[] cMsg = str.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        // count moves past this record before the handler runs, so a handler that finishes at once
        // and calls PlayNum(count) still gets the next record.
        count++;
        switch (cMsg[0])
        {
            case "m":
                OnMove(int.Parse(cMsg[1]),int.Parse(cMsg[2]),int.Parse(cMsg[3]));
                break;
            // Attack record fields: attacker No, target No, hp value, crit flag and double-hit
            // flag. The sound key comes from the attacker's weapon type, so the attacker must
            // still be in termMap. Logging runs before the animation starts.
            case "a":
                Singleton<SoundManager>.Instance.playAudio(this.audiosources[1], "baseattack_" + this.termMap[int.Parse(cMsg[1])].weapontype, 2);        
                LogAttack(int.Parse(cMsg[1]), int.Parse(cMsg[2]), int.Parse(cMsg[3]), int.Parse(cMsg[4]), int.Parse(cMsg[5]));
                OnAttack(int.Parse(cMsg[1]),int.Parse(cMsg[2]),int.Parse(cMsg[3]),int.Parse(cMsg[4]), int.Parse(cMsg[5]));
                break;
            // For a stat record, LogStat receives the fourth field while OnStat receives the
            // third.
            case "s":
                 LogStat(int.Parse(cMsg[1]), int.Parse(cMsg[3]));
                OnStat(int.Parse(cMsg[1]),int.Parse(cMsg[2]));
                break;
            // The sound lookup indexes skillCfgMap_1 with the skill id in field 2, so every skill
            // id in a record must be a key there. The raw string then goes to LogSkill and
            // UseSkill, which split it again.
            case "k":
                Singleton<SoundManager>.Instance.playAudio(this.audiosources[1], "skillattack_" + Singleton<GsGameData>.Instance.skillCfgMap_1[int.Parse(cMsg[2])].weapontype, 2);
                LogSkill(str);
                UseSkill(str);
                break;
            // Death record: only the member id is read.
            case "o":
                OnDie(int.Parse(cMsg[1]));
                break;
            // Buff records hold ';'-separated segments, so the raw string is passed on rather than
            // the comma split.
            case "b":
                LogBuff(str);
                OnBuff(str);
                break;
            // Buff removal writes no log line.
            case "v":
                OnRemoveBuff(str);
                break;
            // Drop record: a kind and an index, handled without animation.
            case "d":
                OnMyDrop(int.Parse(cMsg[1]), int.Parse(cMsg[2]));
                break;
            // Experience record: nothing in it is read; it only advances the replay.
            case "e":
                OnExp();
                break;
        }
    }
    /// <summary>
    /// Runs every frame. The camera audio is paused whenever it is playing, and the background
    /// source is stopped while no battle runs or while the background music switch is off.
    /// </summary>
    private void Update()
    {
        
        
        if (cameraSource.isPlaying)
        {
            Singleton<SoundManager>.Instance.pausePlayAudio(cameraSource);
        }
        if (this.isOver || Singleton<GsGameData>.Instance.bgmSwitch == false)
        {
            Singleton<SoundManager>.Instance.stopPlayAudio(this.audiosources[0]);
        }
    }

    /// <summary>
    /// 战斗结果numResult
    /// </summary>
    private void showResult()
    {


        // Text comes first. The outcome, prop drops, equipment drops, experience and silver are
        // written to the page log and queued as tips, in that order.
        ResultLog();
        plistLog();
        elistLog();
        expLog();
        silverLog();

        Singleton<UIManager>.Instance.ShowMessage(string.Empty);
          // The background loop stops, and a single win or loss sound plays on the effect source.
          Singleton<SoundManager>.Instance.stopPlayAudio(this.audiosources[0]);
        if (isWin == 1)
        {
            Singleton<SoundManager>.Instance.playAudio(this.audiosources[1], "attack_win", 2);
         
            this.win_panel.gameObject.SetActive(true);
        }
        else
        {
            Singleton<SoundManager>.Instance.playAudio(this.audiosources[1],"attack_failure",2);
           
            this.failure_panel.gameObject.SetActive(true);
        }
     

        // Applies per-member results. An entry with levelnum above 0 adds that many levels and
        // asks the server for fresh player info, leaving exp unchanged; otherwise its exp field is
        // added. A level-10 member with levelnum 2 becomes level 12. Each playerid must be a key
        // of memberMap. The local count here shadows the record cursor field.
        for (int i = 0; i < expinfo.Count; i++)
        {
            zMember m_hero = Singleton<GsGameData>.Instance.memberMap[(int)expinfo[i]["playerid"]];            
            int count =(int)expinfo[i]["levelnum"];
            if (count > 0)
            {
                m_hero.level += count;
                Singleton<GsGameData>.Instance.gamenet.SendGetPlayerInfo(m_hero.id);
            }
            else
            {
                m_hero.exp += (int)expinfo[i]["exp"];
            }
        }
        
        // Only a win updates the page's map, while unlocking is checked after every battle.
        if (isWin == 1)
        {
          scrip.updateMap();
        }
        scrip.canUnLockMap();


        // The tutorial guide runs only when chuangdang_panel is registered and active in the
        // hierarchy.
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("chuangdang_panel"))
        {
            GameObject chuangdang = Singleton<UIManager>.Instance.UIFormMap["chuangdang_panel"];
            if(chuangdang.activeInHierarchy)
            {
                Singleton<TutorialManager>.Instance.tryGuide("chuangdang_panel");
            }
        }
        
        // Recomputed after the results have been applied.
        ismaxground = isMaxGround();

    }
   

    /// <summary>
    /// Indexing throws for an id not in atkMemberMap or coordinates outside 0 to 4. The member's
    /// move completion calls OnCompleteMove, which plays the next record.
    /// </summary>
    private void OnMove(int id,int x,int y)
    {
        GsAttackMember ta = atkMemberMap[id];
        MyPoint p = memberPos[x, y];
        ta.OnMove(p.x, p.y, OnCompleteMove);
    }
    /// <summary>
    /// Move completion callback; it resumes the replay at the cursor.
    /// </summary>
    public void OnCompleteMove()
    {    
        PlayNum(count);
    }

    /// <summary>
    /// Moves the attacker to the last sibling so it draws over the other members, then plays its
    /// attack. The first number passed to ta.OnAttack is 0 here, while UseSkill passes a record
    /// field in that place. The double-hit flag goes to the attacker's animation. Once the attack
    /// finishes, the target plays its hit reaction with the damage and crit flag, and that
    /// reaction's completion resumes the replay.
    /// </summary>
    private void OnAttack(int id, int desId, int hpvalue, int crit,int douhit)
    {
        if (atkMemberMap.ContainsKey(id))
        {
            GsAttackMember ta = atkMemberMap[id];
            ta.gameObject.transform.SetAsLastSibling();
            ta.OnAttack(() =>
            {
                this.OnCompleteAttack(desId, hpvalue, crit);
            },0,douhit);
        }
    }
    /// <summary>
    /// Runs from the attack animation's callback. A target no longer in atkMemberMap plays no hit
    /// reaction.
    /// </summary>
    public void OnCompleteAttack(int desId, int hpvalue, int crit)
    {
        if (atkMemberMap.ContainsKey(desId))
        {
            GsAttackMember tb = atkMemberMap[desId];
            tb.Beingbeaten(hpvalue, crit, OnCompleteBeingbeaten);
        }
    }
    /// <summary>
    /// Hit-reaction completion callback; it resumes the replay.
    /// </summary>
    public void OnCompleteBeingbeaten()
    {
        PlayNum(count);
    }
    public void OnStat(int id,int stat)
    {
        GsAttackMember ta = atkMemberMap[id];
        // The member is raised to the last sibling before either branch, so its dodge draws on
        // top.
        ta.gameObject.transform.SetAsLastSibling();
        // Stat 4 plays the dodge animation, whose completion resumes the replay. Any other stat
        // resumes it at once.
        if (stat == 4)
        {
            ta.OnDodge(OnCompleteDodge);
        }
        else
        {
            PlayNum(count);
        }
    }
    /// <summary>
    /// Dodge completion callback; it resumes the replay.
    /// </summary>
    public void OnCompleteDodge()
    {
        PlayNum(count);
    }


    public void UseSkill(string str)
    {//#k,atkid,skillid,skilltype,x,y;atkDelay,dodgeid;atkDelay,dodgeid;
        // Fields read: [1] caster No, [2] skill id, [3] skill type, [4] passed as the first number
        // of the attack animation, [5] nonzero plays OnFanjiAttack first, [6] onward target Nos.
        // The targets are joined back with trailing commas, so 'k,3,15,1,0,0,7,8' gives '7,8,'.
        string[] skillLog = str.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        string _skill = string.Empty;
        for (int i = 6; i < skillLog.Length; i++)
        {
            _skill = _skill + skillLog[i] + ",";
        }
        // A caster no longer in atkMemberMap skips the animation, and the replay resumes directly.
        if(atkMemberMap.ContainsKey(int.Parse(skillLog[1])))
        {
            GsAttackMember atkchar = atkMemberMap[int.Parse(skillLog[1])];
            atkchar.gameObject.transform.SetAsLastSibling();
            // termMap is indexed without a check, so the caster's term must exist whenever its
            // member does. The term's code, not its No, is passed on to OnUseSkillComplete.
            zTerm term = termMap[int.Parse(skillLog[1])];
            if(int.Parse(skillLog[5]) != 0)
            {
                atkchar.OnFanjiAttack();
            }
            // The skill name is shown before the cast animation, and targets react only after that
            // animation completes.
            atkchar.ShowSkillName(int.Parse(skillLog[2]), int.Parse(skillLog[3]));
            atkchar.OnAttack(() =>
            {
                this.OnUseSkillComplete(term.code, int.Parse(skillLog[2]), int.Parse(skillLog[3]), _skill);
            }, int.Parse(skillLog[4]), 0);
        }
        else
        {
            OnSkillBeingbeatenSkillComplete();
        }
      
        
    }
    /// <summary>
    /// Every target plays its skill hit reaction, but only the last one gets
    /// OnSkillBeingbeatenSkillComplete; earlier targets get a null callback. With targets '7,8,',
    /// member 7 gets null and member 8 resumes the replay when its reaction ends. Every target No
    /// must be in atkMemberMap.
    /// </summary>
    public void OnUseSkillComplete(int atkMId,int skillId, int skillType,string des)
    {
        string[] _des = des.Split(new char[] { ','},System.StringSplitOptions.RemoveEmptyEntries);
        TweenCallback TC = null;
        for (int i = 0; i < _des.Length; i++)
        {
            if (i == _des.Length - 1)
            {
                TC = OnSkillBeingbeatenSkillComplete;
            }
            GsAttackMember desMember = atkMemberMap[int.Parse(_des[i])];
            desMember.BeingbeatenSkill(atkMId, skillId, skillType, TC);
        }
    }
    /// <summary>
    /// Completion of the last skill target, or of a skipped cast; it resumes the replay.
    /// </summary>
    public void OnSkillBeingbeatenSkillComplete()
    {
        PlayNum(count);
    }


    public void OnBuff(string str)
    {
        /// <summary>
        /// b,atkId,type,subType,value,buff,buffdelay;index,type,subType,value,buff,
        /// </summary>
        string[] buffArr = str.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        /// <summary>
        /// buff动画
        /// </summary>
        TweenCallback TC = null;
        // Segment 0 starts with the 'b' tag, so its member id is field 1 and its five values are
        // fields 2 to 6. Later segments start with the id, so their values are fields 1 to 5. For
        // 'b,5,1,2,30,2,0;6,1,2,30,2,0', both member 5 and member 6 receive (1, 2, 30, 2, 0).
        for (int i = 0; i < buffArr.Length; i++)
        {
            // Only the last segment receives OnBuffComplete, so the replay resumes once, after the
            // last buff animation. Earlier members get a null callback.
            if (i == buffArr.Length - 1)
            {

                TC = OnBuffComplete;
            }
            string[] buffinfo = buffArr[i].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            GsAttackMember tc = null;
            int id = 0;

            if (i == 0)
            {
                id = int.Parse(buffinfo[1]);
                if (atkMemberMap.ContainsKey(id))
                {
                    tc = atkMemberMap[id];
                    tc.OnBuff(int.Parse(buffinfo[2]), int.Parse(buffinfo[3]), int.Parse(buffinfo[4]), int.Parse(buffinfo[5]), int.Parse(buffinfo[6]), TC);
                }
                else
                {
                    // If the last segment's member is gone, OnBuffComplete is called directly so
                    // the replay still advances. A missing member in an earlier segment is simply
                    // skipped.
                    if (TC != null)
                    {
                        TC = OnBuffComplete;
                        TC();
                    }
                }
            }
            else
            {

                id = int.Parse(buffinfo[0]);

                if (atkMemberMap.ContainsKey(id))
                {
                    tc = atkMemberMap[id];
                    tc.OnBuff(int.Parse(buffinfo[1]), int.Parse(buffinfo[2]), int.Parse(buffinfo[3]), int.Parse(buffinfo[4]), int.Parse(buffinfo[5]), TC);
                }
                else
                {
                    if (TC != null)
                    {
                        TC = OnBuffComplete;
                        TC();
                    }
                }
            }
        }

    }
    /// <summary>
    /// Completion of the last buff segment; it resumes the replay.
    /// </summary>
    public void OnBuffComplete()
    {
        PlayNum(count);
    }
    public void OnRemoveBuff(string str)
    {
        // Uses the same field offset as OnBuff: segment 0 has the id at field 1, later segments at
        // field 0. A buff type is removed only when the number after it is 0 or less.
        // 'v,5,3,1;6,3,0' keeps buff 3 on member 5 and removes buff 3 from member 6. Every id must
        // be in atkMemberMap.
        string[] buffArr = str.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < buffArr.Length; i++)
        {
            string[] buffinfo = buffArr[i].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            GsAttackMember tc;
            int id = 0;
            if (i == 0) 
            {
                id = int.Parse(buffinfo[1]);
                tc = atkMemberMap[id];
                if (int.Parse(buffinfo[3]) <= 0)
                {
                    tc.RemoveBuff(int.Parse(buffinfo[2]));
                }
            }
            else
            {
                id = int.Parse(buffinfo[0]);
                tc = atkMemberMap[id];
                if (int.Parse(buffinfo[2]) <= 0)
                {
                    tc.RemoveBuff(int.Parse(buffinfo[1]));
                }
            }
        }
        // Removal plays no animation, so the next record starts right after the loop.
        PlayNum(count);
    }

    /// <summary>
    /// Plays the member's death, then removes it from both maps so later records and log lines find
    /// no entry for that id, and resumes the replay.
    /// </summary>
    public void OnDie(int id)
    {
        if (atkMemberMap.ContainsKey(id))
        {
            GsAttackMember t = atkMemberMap[id];
            t.OnDie();
            this.OnRemoveMember(id);
            this.OnRemoveTermMember(id);
            PlayNum(count);
        }
    }
    private void OnRemoveMember(int id)
    {
        if (atkMemberMap.ContainsKey(id))
        {
            atkMemberMap.Remove(id);
        }
    }
    private void OnRemoveTermMember(int id)
    {
        if (termMap.ContainsKey(id))
        {
            termMap.Remove(id);
        }
    }
    /// <summary>
    /// 战斗胜利后，执行
    /// </summary>
    /// <param name="id"></param>
    /// <param name="index"></param>
    private void OnMyDrop(int id,int index)
    {
        //#d,成员=1/装备=2/银币=3,index(0~4);
        if(id == 2 && this.canAddequip>0)
        {
            // An equipment drop (kind 2) is applied only while canAddequip is above 0. index
            // selects the entry in elistlist, and its code must be a key of equipCfgMap, which
            // supplies the slot position and weapon type.
            int eqcode = (int)elistlist[index]["code"];
            zEquipmentDate _eqData = new zEquipmentDate()
            {
                id = (int)elistlist[index]["id"],
                code = eqcode,
                grade = (int)elistlist[index]["force"],
                strengthenlevel = (int)elistlist[index]["strengthenlimit"],
                locked = (int)elistlist[index]["locked"],
                pos = Singleton<GsGameData>.Instance.equipCfgMap[eqcode].pos,
                weapontype = Singleton<GsGameData>.Instance.equipCfgMap[eqcode].weapontype,
            };

            // The attach node is serialized and parsed back into a separate JsonData. Only the
            // fourteen keys checked below are copied into addvalueMap: absent keys are skipped and
            // other keys are ignored.
            JsonData addv = JsonMapper.ToObject(elistlist[index]["attach"].ToJson());
            if (((IDictionary)addv).Contains("min_attack"))
            {
                int _value = (int)addv["min_attack"];
                _eqData.addvalueMap.Add("min_attack", _value);

            }
            if (((IDictionary)addv).Contains("max_attack"))
            {
                int _value = (int)addv["max_attack"];
                _eqData.addvalueMap.Add("max_attack", _value);
            }
            if (((IDictionary)addv).Contains("hp"))
            {
                int _value = (int)addv["hp"];
                _eqData.addvalueMap.Add("hp", _value);
            }
            if (((IDictionary)addv).Contains("mp"))
            {
                int _value = (int)addv["mp"];
                _eqData.addvalueMap.Add("mp", _value);
            }
            if (((IDictionary)addv).Contains("speed"))
            {
                int _value = (int)addv["speed"];
                _eqData.addvalueMap.Add("speed", _value);
            }
            if (((IDictionary)addv).Contains("exert"))
            {
                int _value = (int)addv["exert"];
                _eqData.addvalueMap.Add("exert", _value);
            }
            if (((IDictionary)addv).Contains("crit"))
            {
                int _value = (int)addv["crit"];
                _eqData.addvalueMap.Add("crit", _value);
            }
            if (((IDictionary)addv).Contains("critchance"))
            {
                int _value = (int)addv["critchance"];
                _eqData.addvalueMap.Add("critchance", _value);
            }
            if (((IDictionary)addv).Contains("hit"))
            {
                int _value = (int)addv["hit"];
                _eqData.addvalueMap.Add("hit", _value);
            }
            if (((IDictionary)addv).Contains("dodge"))
            {
                int _value = (int)addv["dodge"];
                _eqData.addvalueMap.Add("dodge", _value);
            }
            if (((IDictionary)addv).Contains("unload"))
            {
                int _value = (int)addv["unload"];
                _eqData.addvalueMap.Add("unload", _value);
            }
            if (((IDictionary)addv).Contains("defend_rate"))
            {
                int _value = (int)addv["defend_rate"];
                _eqData.addvalueMap.Add("defend_rate", _value);
            }
            if (((IDictionary)addv).Contains("attack_rate"))
            {
                int _value = (int)addv["attack_rate"];
                _eqData.addvalueMap.Add("attack_rate", _value);
            }
            if (((IDictionary)addv).Contains("defense"))
            {
                int _value = (int)addv["defense"];
                _eqData.addvalueMap.Add("defense", _value);
            }

           
            
            // The item goes into both the equipment list and equipData keyed by its id.
            // Dictionary.Add throws if that id is already present.
            Singleton<GsGameData>.Instance.equipmentList.Add(_eqData);
            Singleton<GsGameData>.Instance.equipData.Add(_eqData.id, _eqData);
        }
        // A silver drop (kind 3) adds the second field to the stored silver as an amount: 500
        // stored plus a field of 120 gives 620. Kind 1 changes nothing here.
        if(id == 3)
        {
            int m_silver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
            m_silver = m_silver + index;
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", m_silver);

        }
        // Drops play no animation, so the replay continues at once.
        PlayNum(count);
    }
    /// <summary>
    /// Experience is applied in showResult from expinfo; this record only advances the replay.
    /// </summary>
    private void OnExp()
    {
        PlayNum(count);
    }

    
    /// <summary>
    /// Hides both result panels before deactivating the form, so the next activation shows neither.
    /// Deactivation then triggers OnDisable, which hides the mask.
    /// </summary>
    public void OnClickClose(GameObject go)
    {
        if (win_panel.gameObject.activeInHierarchy)
        {
            win_panel.transform.gameObject.SetActive(false);
        }
        if(failure_panel.gameObject.activeInHierarchy)
        {
            failure_panel.gameObject.SetActive(false);
        }
       
        this.gameObject.SetActive(false);
    }


    #region
    #region 日志
    /// <summary>
    /// Writes one log line per buff segment when atkSetList[2][0] is 1, with the same field offset
    /// as OnBuff. In order after the id, the fields are: a category compared with 7, 4 and 12 for
    /// buff type 4, the buff type that indexes buffEffect, the value, a round count, and a flag.
    /// Flag 1 picks the one-time wording and any other value the per-round wording. Segments whose
    /// id is not in termMap are skipped.
    /// </summary>
    private void LogBuff(string str)
    {//b,atkId,type,subType,value,buff,buffdelay;index,type,subType,value,buff,
        if (Singleton<GsGameData>.Instance.atkSetList[2][0] == 1)
        {

            string[] buffArr = str.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            string _huiheStr = string.Empty;
            if (buffArr != null && buffArr.Length > 0)
            {
                for (int i = 0; i < buffArr.Length; i++)
                {
                    if (i == 0)
                    {
                        string[] buffinfo = buffArr[i].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                        // The suffix is built once per segment from its round count. A count above
                        // 0 appends the count in red, and 0 or less appends nothing.
                        _huiheStr = (int.Parse(buffinfo[5])) > 0 ? ",持续<color=red>[" + int.Parse(buffinfo[5]) + "回合]</color>" : string.Empty;

                        if (termMap.ContainsKey(int.Parse(buffinfo[1])))
                        {
                            zTerm _atkT = termMap[int.Parse(buffinfo[1])];
                            int _bufftype = int.Parse(buffinfo[3]);
                            // The side comes from the term type. Anything other than 'conf_enemy'
                            // is looked up in memberMap by code and named in green; enemies come
                            // from enemyCfgMap and are named in red.
                            if (_atkT.type != "conf_enemy")
                            {
                                zMember _novoIn = Singleton<GsGameData>.Instance.memberMap[_atkT.code];
                                // Buff types 1 to 3 log a status effect by its buffEffect name
                                // together with the round suffix.
                                if (_bufftype == 1 || _bufftype == 2 || _bufftype == 3)
                                {
                                    scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>受到<color=purple>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                        + "</color>效果" + _huiheStr);
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[2]) == 7)
                                {
                                    // Type 4 branches on the category field. 7 logs an increase by
                                    // the value, 4 logs the absolute value as true damage, and 12
                                    // logs the absolute value as lost life; other categories log
                                    // nothing. The one-time forms of 4 and 12 carry no round
                                    // suffix.
                                    if(int.Parse(buffinfo[6]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=green>"+_novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                        + "</color>增加<color=green>" + int.Parse(buffinfo[4]) + "</color>点" + _huiheStr);
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                        + "</color>增加<color=green>" + int.Parse(buffinfo[4]) + "</color>点" + _huiheStr);
                                    }
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[2]) == 4)
                                {
                                   
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点伤害<color=red>(真实伤害)</color>");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点伤害<color=red>(真实伤害)</color>" + _huiheStr);
                                    }

                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[2]) == 12)
                                {
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点<color=red>生命值</color>");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点<color=red>生命值</color>" + _huiheStr);
                                    }

                                }
                                else if (_bufftype > 4 && _bufftype < 23 && _bufftype != 10)
                                {
                                    // Types 5 to 22, except 10, log the value as points and choose
                                    // increase or decrease by its sign, printing the absolute
                                    // value for a decrease. A value of 0 takes the decrease
                                    // wording.
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        if (int.Parse(buffinfo[4]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + int.Parse(buffinfo[4]) + "</color>点" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                             + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点" + _huiheStr);
                                        }
                                    }
                                    else
                                    {
                                        if (int.Parse(buffinfo[4]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + int.Parse(buffinfo[4]) + "</color>点" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点" + _huiheStr);
                                        }

                                    }
                                }
                                else if (_bufftype == 10)
                                {
                                    // Type 10 is divided by 100000 and printed with the 'p'
                                    // format, which multiplies by 100. A value of 2500 becomes
                                    // 0.025 and prints as 2.50 %, with spacing that depends on the
                                    // current culture.
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        if (int.Parse(buffinfo[4]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + ((int.Parse(buffinfo[4]) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                    + ((Mathf.Abs(int.Parse(buffinfo[4])) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                    }
                                    else
                                    {
                                        if (int.Parse(buffinfo[4]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + (int.Parse(buffinfo[4]) / 100000f).ToString("p") + "</color>" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                    + ((Mathf.Abs(int.Parse(buffinfo[4])) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                    }
                                }
                                else if (_bufftype == 23 && int.Parse(buffinfo[4]) != 0)
                                {
                                    // Type 23 logs damage only when the value is nonzero. Type 0
                                    // and types above 23 log nothing.
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点伤害");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点伤害" + _huiheStr);
                                    }
                                }
                            }
                            else
                            {
                                // The enemy branch mirrors the member branch, using the enemy
                                // config name in red.
                                zEnemyCfg _ec = Singleton<GsGameData>.Instance.enemyCfgMap[_atkT.code];
                                if (_bufftype == 1 || _bufftype == 2 || _bufftype == 3)
                                {
                                    scrip.CreteLogItem("<color=red>" + _ec.name + "</color>受到<color=purple>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                        + "</color>效果" + _huiheStr);
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[2]) == 7)
                                {
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                    + "</color>增加<color=green>" + int.Parse(buffinfo[4]) + "</color>点" + _huiheStr);
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                                + "</color>增加<color=green>" + int.Parse(buffinfo[4]) + "</color>点" + _huiheStr);
                                    }
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[2]) == 4)
                                {
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点伤害<color=red>(真实伤害)</color>");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点伤害<color=red>(真实伤害)</color>" + _huiheStr);
                                    }

                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[2]) == 12)
                                {
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点<color=red>生命值</color>");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点<color=red>生命值</color>" + _huiheStr);
                                    }
                                }
                                else if (_bufftype > 4 && _bufftype < 23 && _bufftype != 10)
                                {
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        if (int.Parse(buffinfo[4]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                               + "</color>增加<color=green>" + int.Parse(buffinfo[4]) + "</color>点" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                              + "</color>减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点" + _huiheStr);
                                        }
                                    }
                                    else
                                    {
                                        if (int.Parse(buffinfo[4]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                           + "</color>增加<color=green>" + int.Parse(buffinfo[4]) + "</color>点" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                            + "</color>减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点" + _huiheStr);
                                        }
                                    }
                                }
                                else if (_bufftype == 10)
                                {
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        if (int.Parse(buffinfo[4]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + ((int.Parse(buffinfo[4]) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                    + ((Mathf.Abs(int.Parse(buffinfo[4])) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                    }
                                    else
                                    {
                                        if (int.Parse(buffinfo[4]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + ((int.Parse(buffinfo[4]) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                     + ((Mathf.Abs(int.Parse(buffinfo[4])) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                    }
                                }
                                else if (_bufftype == 23 && int.Parse(buffinfo[4]) != 0)
                                {
                                    if (int.Parse(buffinfo[6]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点伤害");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[4])) + "</color>点伤害" + _huiheStr);
                                    }
                                }
                            }

                        }


                    }
                    else
                    {
                        // Later segments follow the same rules one field lower: id at 0, category
                        // at 1, type at 2, value at 3, round count at 4 and wording flag at 5.
                        string[] buffinfo = buffArr[i].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                        _huiheStr = (int.Parse(buffinfo[4]) > 0) ? ",持续<color=red>[" + int.Parse(buffinfo[4]) + "回合]</color>" : string.Empty;
                        if (termMap.ContainsKey(int.Parse(buffinfo[0])))
                        {
                            zTerm _atkT = termMap[int.Parse(buffinfo[0])];
                            int _bufftype = int.Parse(buffinfo[2]);
                            if (_atkT.type != "conf_enemy")
                            {
                                zMember _novoIn = Singleton<GsGameData>.Instance.memberMap[_atkT.code];
                                if (_bufftype == 1 || _bufftype == 2 || _bufftype == 3)
                                {
                                    scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>受到<color=purple>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>效果" + _huiheStr);
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[1]) == 7)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                            + "</color>增加<color=green>" + int.Parse(buffinfo[3]) + "</color>点" + _huiheStr);
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + int.Parse(buffinfo[3]) + "</color>点" + _huiheStr);
                                    }
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[1]) == 4)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点伤害<color=red>(真实伤害)</color>");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点伤害<color=red>(真实伤害)</color>" + _huiheStr);
                                    }
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[1]) == 12)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[3]))
                                            + "</color>点<color=red>生命值</color>");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[3]))
                                            + "</color>点<color=red>生命值</color>" + _huiheStr);
                                    }

                                }
                                else if (_bufftype > 4 && _bufftype < 23 && _bufftype != 10)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        if (int.Parse(buffinfo[3]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + int.Parse(buffinfo[3]) + "</color>点" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                            + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点" + _huiheStr);
                                        }
                                    }
                                    else
                                    {
                                        if (int.Parse(buffinfo[3]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                 + int.Parse(buffinfo[3]) + "</color>点" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点" + _huiheStr);
                                        }
                                    }
                                }
                                else if (_bufftype == 10)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        if (int.Parse(buffinfo[3]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                               + ((int.Parse(buffinfo[3]) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                    + ((Mathf.Abs(int.Parse(buffinfo[3])) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                    }
                                    else
                                    {
                                        if (int.Parse(buffinfo[3]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                 + (int.Parse(buffinfo[3]) / 100000f).ToString("p") + "</color>" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                    + ((Mathf.Abs(int.Parse(buffinfo[3])) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                    }
                                }
                                else if (_bufftype == 23 && int.Parse(buffinfo[3]) != 0)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点伤害");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=green>" + _novoIn.nickname + "</color>每回合受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点伤害" + _huiheStr);
                                    }
                                }
                            }
                            else
                            {
                                zEnemyCfg _ec = Singleton<GsGameData>.Instance.enemyCfgMap[_atkT.code];
                                if (_bufftype == 1 || _bufftype == 2 || _bufftype == 3)
                                {
                                    scrip.CreteLogItem("<color=red>" + _ec.name + "</color>受到<color=purple>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>效果" + _huiheStr);
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[1]) == 7)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                        + "</color>增加<color=green>" + int.Parse(buffinfo[3]) + "</color>点" + _huiheStr);
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype]
                                    + "</color>增加<color=green>" + int.Parse(buffinfo[3]) + "</color>点" + _huiheStr);
                                    }
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[1]) == 4)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点伤害<color=red>(真实伤害)</color>");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点伤害<color=red>(真实伤害)</color>" + _huiheStr);
                                    }
                                }
                                else if (_bufftype == 4 && int.Parse(buffinfo[1]) == 12)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[3]))
                                            + "</color>点<color=red>生命值</color>");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合减少<color=red>" + Mathf.Abs(int.Parse(buffinfo[3]))
                                            + "</color>点<color=red>生命值</color>" + _huiheStr);
                                    }

                                }
                                else if (_bufftype > 4 && _bufftype < 23 && _bufftype != 10)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        if (int.Parse(buffinfo[3]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                + int.Parse(buffinfo[3]) + "</color>点" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                            + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点" + _huiheStr);
                                        }
                                    }
                                    else
                                    {
                                        if (int.Parse(buffinfo[3]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                 + int.Parse(buffinfo[3]) + "</color>点" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点" + _huiheStr);
                                        }
                                    }
                                }
                                else if (_bufftype == 10)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        if (int.Parse(buffinfo[3]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                               + ((int.Parse(buffinfo[3]) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color><color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                    + ((Mathf.Abs(int.Parse(buffinfo[3])) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                    }
                                    else
                                    {
                                        if (int.Parse(buffinfo[3]) > 0)
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>增加<color=green>"
                                                 + (int.Parse(buffinfo[3]) / 100000f).ToString("p") + "</color>" + _huiheStr);
                                        }
                                        else
                                        {
                                            scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合<color=red>" + Singleton<Config>.Instance.buffEffect[_bufftype] + "</color>减少<color=red>"
                                                    + ((Mathf.Abs(int.Parse(buffinfo[3])) / 100000f).ToString("p")) + "</color>" + _huiheStr);
                                        }
                                    }
                                }
                                else if (_bufftype == 23 && int.Parse(buffinfo[3]) != 0)
                                {
                                    if (int.Parse(buffinfo[5]) == 1)
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点伤害");
                                    }
                                    else
                                    {
                                        scrip.CreteLogItem("<color=red>" + _ec.name + "</color>每回合受到<color=red>" + Mathf.Abs(int.Parse(buffinfo[3])) + "</color>点伤害" + _huiheStr);
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }


    }
    /// <summary>
    /// Logs one normal attack when atkSetList[2][0] is 1. hit 1 adds a crit tag after the damage
    /// figure, and douhit 1 puts a double-hit tag at the start. Both ids must be in termMap. The
    /// target is read from the opposite side: from enemyCfgMap for a non-enemy attacker and from
    /// memberMap for an enemy attacker.
    /// </summary>
    private void LogAttack(int id, int desId, int hpvalue, int hit, int douhit)
    {//a,atkid,desid,value,hit;
        string _huiheStr = string.Empty;
        string _douhit = string.Empty;
        if (Singleton<GsGameData>.Instance.atkSetList[2][0] == 1)
        {
            zTerm _atkT = termMap[id];
            zTerm _desT = termMap[desId];
            if (hit == 1)
            {
                _huiheStr = "(<color=red>暴击</color>)";
            }
            if (douhit == 1)
            {
                _douhit = "(<color=red>连击</color>)";
            }
            // A hpvalue of 0 logs the attack without a damage figure.
            if (hpvalue != 0)
            {
                if (_atkT.type != "conf_enemy")
                {
                    zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_atkT.code];

                    zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_desT.code];
                    scrip.CreteLogItem(_douhit + "<color=green>" + _noIn.nickname + "</color>使用了普通攻击对<color=red>" + _mE.name + "</color>造成了<color=red>" + hpvalue + "</color>" + _huiheStr + "点伤害");
                }
                else
                {
                    zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_desT.code];

                    zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_atkT.code];
                    scrip.CreteLogItem(_douhit + "<color=red>" + _mE.name + "</color>使用了普通攻击对<color=green>" + _noIn.nickname + "</color>造成了<color=red>" + hpvalue + "</color>" + _huiheStr + "点伤害");
                }
            }
            else
            {
                if (_atkT.type != "conf_enemy")
                {
                    zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_atkT.code];

                    zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_desT.code];
                    scrip.CreteLogItem(_douhit + "<color=green>" + _noIn.nickname + "</color>对<color=red>" + _mE.name + "</color>进行了普通攻击");
                }
                else
                {
                    zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_desT.code];

                    zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_atkT.code];
                    scrip.CreteLogItem(_douhit + "<color=red>" + _mE.name + "</color>对<color=green>" + _noIn.nickname + "</color>进行了普通攻击");
                }
            }
        }
    }
    /// <summary>
    /// '0为避免'
    /// 1 体术，法术，物攻
    /// 4为真实伤害,12减少体力值
    /// 10速度
    /// 根据天赋name顺序==>0~23
    /// 23为伤害
    /// </summary>
    /// <param name="id"></param>
    /// <param name="stat"></param>
    public void LogStat(int id, int stat)
    {
            // Writes one avoidance line for the term when atkSetList[2][0] is 1, and the id must
            // be in termMap. Every stat from 0 to 23 writes exactly one line, and other values
            // write nothing. For 1 to 3 and 5 to 22 the avoided effect is named through
            // buffEffect[stat].
            if (Singleton<GsGameData>.Instance.atkSetList[2][0] == 1)
            {
                zTerm _t = termMap[id];
                if (stat == 0)
                {
                    if (_t.type != "conf_enemy")
                    {
                        zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_t.code];

                        scrip.CreteLogItem("<color=green>" + _noIn.nickname + "</color>躲闪了普通攻击");

                    }
                    else
                    {
                        zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_t.code];

                        scrip.CreteLogItem("<color=red>" + _mE.name + "</color>躲闪了普通攻击");
                    }
                }
                else if (stat >= 1 && stat <= 3)
                {
                    if (_t.type != "conf_enemy")
                    {
                        zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_t.code];
                        scrip.CreteLogItem("<color=green>" + _noIn.nickname + "</color>闪避了<color=purple>" + Singleton<Config>.Instance.buffEffect[stat] + "</color>");

                    }
                    else
                    {
                        zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_t.code];
                        scrip.CreteLogItem("<color=red>" + _mE.name + "</color>闪避了<color=purple>" + Singleton<Config>.Instance.buffEffect[stat] + "</color>");

                    }
                }
                else if (stat == 4)
                {
                    if (_t.type != "conf_enemy")
                    {
                        zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_t.code];

                        scrip.CreteLogItem("<color=green>" + _noIn.nickname + "</color>躲闪了真实伤害");

                    }
                    else
                    {
                        zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_t.code];

                        scrip.CreteLogItem("<color=red>" + _mE.name + "</color>躲闪了真实伤害");
                    }
                }
                else if (stat > 4 && stat < 23)
                {
                    if (_t.type != "conf_enemy")
                    {
                        zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_t.code];

                        scrip.CreteLogItem("<color=green>" + _noIn.nickname + "</color>躲闪了<color=purple>" + Singleton<Config>.Instance.buffEffect[stat] + "</color>减少效果");

                    }
                    else
                    {
                        zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_t.code];

                        scrip.CreteLogItem("<color=red>" + _mE.name + "</color>躲闪了<color=purple>" + Singleton<Config>.Instance.buffEffect[stat] + "</color>减少效果");
                    }
                }
                else if (stat == 23)
                {
                    if (_t.type != "conf_enemy")
                    {
                        zMember _noIn = Singleton<GsGameData>.Instance.memberMap[_t.code];

                        scrip.CreteLogItem("<color=green>" + _noIn.nickname + "</color>躲闪了伤害");

                    }
                    else
                    {
                        zEnemyCfg _mE = Singleton<GsGameData>.Instance.enemyCfgMap[_t.code];

                        scrip.CreteLogItem("<color=red>" + _mE.name + "</color>躲闪了伤害");
                    }
                }

            }
        
    }

    /// <summary>
    /// Writes one line per target when atkSetList[2][0] is 1, reading the same fields as UseSkill.
    /// A caster missing from termMap logs nothing, but every target id must be in termMap.
    /// </summary>
    private void LogSkill(string str)
    {
        if (Singleton<GsGameData>.Instance.atkSetList[2][0] == 1)
        {
            string[] skillLog = str.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            string _skill = string.Empty;
            for (int i = 6; i < skillLog.Length; i++)
            {
                _skill = _skill + skillLog[i] + ",";
            }
            if (termMap.ContainsKey(int.Parse(skillLog[1])))
            {
                zTerm _atkT = termMap[int.Parse(skillLog[1])];
                this.skillname = string.Empty;
                this.skillquality = 1;

                // Skill ids up to 11 take their name from zcSkillData and keep quality 1. Larger
                // ids take name and quality from skillCfgMap_1. The color is GAME_COLOR[quality -
                // 1], so quality 3 uses the third color.
                if (int.Parse(skillLog[2]) <= 11)
                {
                    this.skillname = Singleton<GsGameData>.Instance.zcSkillData[int.Parse(skillLog[2])].name;
                }
                else
                {
                    this.skillname = Singleton<GsGameData>.Instance.skillCfgMap_1[int.Parse(skillLog[2])].name;
                    this.skillquality = Singleton<GsGameData>.Instance.skillCfgMap_1[int.Parse(skillLog[2])].quality_id;
                }


                // fanji is reset for each record so the tag never carries over, and a nonzero
                // field 5 sets it.
                this.fanji = string.Empty;

            
           
                if(int.Parse(skillLog[5]) != 0)
                {
                    this.fanji = "(<color=red>反击</color>)";
                }
               
               
                string[] _des = _skill.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                // The caster's name is green for members and red for enemies, and each target is
                // colored by its own type, so a skill cast on allies logs green on green.
                if (_atkT.type != "conf_enemy")
                {
                    zMember _novo = Singleton<GsGameData>.Instance.memberMap[_atkT.code];
                    for (int i = 0; i < _des.Length; i++)
                    {
                        zTerm _t = termMap[int.Parse(_des[i])];
                        if (_t.type == "conf_enemy")
                        {
                            zEnemyCfg _ec = Singleton<GsGameData>.Instance.enemyCfgMap[_t.code];
                            scrip.CreteLogItem(fanji + "<color=green>" + _novo.nickname + "</color>对<color=red>" + _ec.name + "</color>使用了<color=" + Singleton<Config>.Instance.GAME_COLOR[this.skillquality - 1] + ">" + this.skillname + "</color>");
                        }
                        else
                        {
                            zMember _mn = Singleton<GsGameData>.Instance.memberMap[_t.code];
                            scrip.CreteLogItem(fanji + "<color=green>" + _novo.nickname + "</color>对<color=green>" + _mn.nickname + "</color>使用了<color=" + Singleton<Config>.Instance.GAME_COLOR[this.skillquality - 1] + ">" + this.skillname + "</color>");
                        }
                    }
                }
                else
                {
                    zEnemyCfg _ec = Singleton<GsGameData>.Instance.enemyCfgMap[_atkT.code];
                    for (int i = 0; i < _des.Length; i++)
                    {
                        zTerm _t = termMap[int.Parse(_des[i])];
                        if (_t.type == "conf_enemy")
                        {
                            zEnemyCfg _e = Singleton<GsGameData>.Instance.enemyCfgMap[_t.code];
                            scrip.CreteLogItem(fanji + "<color=red>" + _ec.name + "</color>对<color=red>" + _e.name + "</color>使用了<color=" + Singleton<Config>.Instance.GAME_COLOR[this.skillquality - 1] + ">" + this.skillname + "</color>");
                        }
                        else
                        {
                            zMember _mn = Singleton<GsGameData>.Instance.memberMap[_t.code];
                            scrip.CreteLogItem(fanji + "<color=red>" + _ec.name + "</color>对<color=green>" + _mn.nickname + "</color>使用了<color=" + Singleton<Config>.Instance.GAME_COLOR[this.skillquality - 1] + ">" + this.skillname + "</color>");
                        }
                    }
                }
            }

        }
    }
    /// <summary>
    /// The outcome text is always queued as a tip. It also goes into the page log only when
    /// atkSetList[2][1] is 1.
    /// </summary>
    private void ResultLog()
    {
        string _huiheStr = string.Empty;
        if (isWin == 1)
        {
            _huiheStr = "<color=green>你获的了胜利</color>";
        }
        else
        {
            _huiheStr = "<color=red>你被击败了</color>";

        }
        if (Singleton<GsGameData>.Instance.atkSetList[2][1] == 1)
        {
            scrip.CreteLogItem(_huiheStr);
        }
        Singleton<UIManager>.Instance.tips.Enqueue(_huiheStr);

        
    }
    /// <summary>
    /// The experience tip is always queued, and the log copy depends on atkSetList[2][3].
    /// </summary>
    private void expLog()
    {
        if (Singleton<GsGameData>.Instance.atkSetList[2][3] == 1)
        {
            scrip.CreteLogItem("获得 <color=green>" + exp.ToString() + "</color>经验");
        }
        Singleton<UIManager>.Instance.tips.Enqueue("获得 " + exp.ToString()+"经验");
    }
    /// <summary>
    /// The silver tip is always queued, and the log copy depends on atkSetList[2][2].
    /// </summary>
    private void silverLog()
    {
        if (Singleton<GsGameData>.Instance.atkSetList[2][2] == 1)
        {
            scrip.CreteLogItem("获得 <color=green>" + silver.ToString() + "</color>银两");
        }
        Singleton<UIManager>.Instance.tips.Enqueue("获得 " + silver.ToString() + "银两");
    }
    /// <summary>
    /// Each prop entry gets one tip in the form name*num, colored by its quality from propCfgMap,
    /// and the log copy depends on atkSetList[2][4]. Every code must be a key of propCfgMap. OnInit
    /// must already have set plistlist from warlog 'plist'.
    /// </summary>
    private void plistLog()
    {
        if (plistlist.Count > 0)
        {
            
            for (int i = 0; i < plistlist.Count; i++)
            {
                int code = (int)plistlist[i]["code"];
                int num = (int)plistlist[i]["num"];
                string name = Singleton<GsGameData>.Instance.propCfgMap[code].name;
                Singleton<UIManager>.Instance.tips.Enqueue("获得 <color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.propCfgMap[code].quality_id-1] + ">" 
                    + name + "*" + num + "</color>");
                if (Singleton<GsGameData>.Instance.atkSetList[2][4] == 1)
                {
                    scrip.CreteLogItem("获得 <color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.propCfgMap[code].quality_id-1] + ">"
                       + name + "*" + num + "</color>");
                }
            }
        }
    }
    /// <summary>
    /// When canAddequip is nonzero, each equipment entry gets a quality-colored tip. Its log copy
    /// is gated per quality by atkSetList[1][quality - 1], so quality 2 checks atkSetList[1][1].
    /// When canAddequip is zero, a single bag-full notice replaces the list. An empty elistlist
    /// writes nothing.
    /// </summary>
    private void elistLog()
    {
        if (elistlist.Count > 0)
        {
            if (this.canAddequip != 0)
            {
                zEquipmentCfg _equipCfg;
                string str = string.Empty;
                for (int i = 0; i < elistlist.Count; i++)
                {
                    int code = (int)elistlist[i]["code"];
                    _equipCfg = Singleton<GsGameData>.Instance.equipCfgMap[code];
                    str = "获得 <color=" + Singleton<Config>.Instance.GAME_COLOR[_equipCfg.quality_id - 1] + ">" + _equipCfg.name + "</color>";
                    if (Singleton<GsGameData>.Instance.atkSetList[1][_equipCfg.quality_id - 1] == 1)
                    {
                        scrip.CreteLogItem(str);
                    }
                    Singleton<UIManager>.Instance.tips.Enqueue(str);
                }
            }
            else
            {
                scrip.CreteLogItem("<color=red>您的装备包裹满了</color>");
                Singleton<UIManager>.Instance.tips.Enqueue("<color=red>您的装备包裹满了</color>");
            }
        }
    }
    #endregion
#endregion
    /// <summary>
    /// The bottom mask is shown for as long as this form is enabled.
    /// </summary>
    public void OnEnable()
    {
        this.mask.gameObject.SetActive(true);
    }
    /// <summary>
    /// Camera audio resumes only when the background music switch is on, and the mask is hidden
    /// either way.
    /// </summary>
    public void OnDisable()
    {
        if (Singleton<GsGameData>.Instance.bgmSwitch)
        {
            Singleton<SoundManager>.Instance.continuePlayAudio(this.cameraSource);
        }
        this.mask.gameObject.SetActive(false);
    }
    /// <summary>
    /// Destroys every tile, empties the list and then asks Resources to unload assets that are no
    /// longer referenced.
    /// </summary>
    private void ClearMapItem()
    {
        for (int i = 0; i < mapItem.Count; i++)
        {
            Destroy(mapItem[i]);
            mapItem[i] = null;
        }
        mapItem.Clear();

        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Local position of one grid cell, in the units OnMove hands to a member.
    /// </summary>
    private class MyPoint
    {
        public int x;
        public int y;
    }
}
