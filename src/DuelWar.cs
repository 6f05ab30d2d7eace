/*
 * Replays a recorded duel on a 5×5 board of UI slots and then shows a win or failure panel. OnInit
 * reads the JSON into termMap, computes the slot coordinates, spawns one GsAttackMember per term
 * and splits the "warlog" string into entries. PlayNum plays one entry and bumps count; each
 * handler, or the animation callback it passes on, calls PlayNum(count) again, so the entries run
 * one after another. When count passes the last entry, the background loop stops and showResult
 * compares winnerID with the player's uid. Awake must run before OnInit, which expects every term
 * No to be unique.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using DG.Tweening;
using Assets.Scripts.Game.Framework;

public class DuelWar : GsUIForm
{
    /// <summary>
    /// Members keyed by term No. OnDie removes entries, so handlers that check ContainsKey skip
    /// dead members, while those that index directly need the id to still be present.
    /// </summary>
    Dictionary<int, GsAttackMember> atkMemberMap = new Dictionary<int, GsAttackMember>();
    Dictionary<int, zTerm> termMap = new Dictionary<int, zTerm>();

    /// <summary>
    /// Indexed [column, row], both 0 to 4, holding the local x/y for each board cell.
    /// </summary>
    MyPoint[,] memberPos = new MyPoint[5,5];

    Transform[] myTrans;
    Transform itemPanel;

    string[] logs;

    Transform win_panel, failure_panel;
    AudioSource[] audiosources;

    class MyPoint
    {
        public int x;
        public int y;
    }

    Image btnClose;

    /// <summary>
    /// Index of the next log entry to play. PlayNum increments it before dispatching, so a
    /// completion callback that calls PlayNum(count) moves on to the following entry.
    /// </summary>
    int count;
    int winnerID;

    bool IsShowResult;

    int exp, prestige, propcode;

    public override void Awake()
    {
        base.Awake();
        // The camera's audio is paused for the replay and resumed in OnClickClose only when
        // bgmSwitch is on.
        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
        myTrans = new Transform[25];
        myParentPanel = this.transform;
        btnClose = myParentPanel.Find("btnClose").GetComponent<Image>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClickClose;
        itemPanel = myParentPanel.Find("itemPanel");
        win_panel = myParentPanel.Find("warResult/winner");
        failure_panel = myParentPanel.Find("warResult/failurer");
        // Fills myTrans[0..24] from img_bg_1 to img_bg_25.
        for (int i = 0; i < 25; i++)
        {
            myTrans[i] = myParentPanel.Find("itemPanel/img_bg_" + (i + 1));
        }
        // Index 0 plays the looping background and index 1 plays the one-shot effects, so the
        // object needs at least two AudioSource components.
        audiosources = GetComponents<AudioSource>();
    }
    void Start()
    {
        
    }
    AudioSource cameraSource;
    /// <summary>
    /// weiwang is stored as prestige and prop as propcode; isShow controls whether showResult
    /// queues the reward or loss messages.
    /// </summary>
    public void OnInit(JsonData json, int exp = 0, int weiwang = 0, int prop = 0, bool isShow = false)
    {
        Singleton<SoundManager>.Instance.playAudio(audiosources[0], "attack_back", 1, true);
        Singleton<SoundManager>.Instance.pausePlayAudio(cameraSource);
        IsShowResult = isShow;
        prestige = weiwang;
        propcode = prop;
        this.exp = exp;
        JsonData termJs = json["term"];
        winnerID = (int)json["winid"];
        string logStr = (string)json["warlog"];

        for (int i = 0; i < termJs.Count; i++)
        {
            zTerm term = new zTerm()
            {
                No = (int)termJs[i]["No"],
                code = (int)termJs[i]["code"],
                hp = (int)termJs[i]["hp"],
                mp = (int)termJs[i]["mp"],
                type = (string)termJs[i]["type"],
                x = (int)termJs[i]["x"],
                y = (int)termJs[i]["y"],
                name = (string)termJs[i]["name"],
                life = (int)termJs[i]["life"],
                weapontype = (int)termJs[i]["weapontype"],
                termname = (string)termJs[i]["termName"]
            };

            term.head = new PlayerHead();
            // Copies each diyface value into the same index of head.Heads.
            for (int j = 0; j < termJs[i]["diyface"].Count; j++)
            {
                term.head.Heads[j] = (int)termJs[i]["diyface"][j];
            }

            // Dictionary.Add throws ArgumentException on a repeated No, so duplicate terms in the
            // JSON or a second OnInit with the same terms stop initialisation here.
            termMap.Add(term.No, term);
        }

        // The order matters: ParseLog starts playing at once, and the handlers need both the
        // positions and the spawned members.
        OnPosInit();
        OnInitMember();
        ParseLog(logStr);
    }

    void OnPosInit()
    {
        // Example: memberPos[2,1] gets x = -400 + 2*200 = 0 and y = 400 - 1*200 = 200. The grid
        // runs from -400 to 400 on both axes in steps of 200.
        int startX = -400;
        int startY = 400;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                MyPoint myPos = new MyPoint()
                {
                    x = startX + j * 200,
                    y = startY - i * 200
                };
                memberPos[j, i] = myPos;
            }
        }
    }

    void OnInitMember()
    {
        foreach (var item in termMap.Values)
        {
            // Loads and instantiates the prefab once per term; onInitPKTerm receives itemPanel
            // together with the term data.
            GameObject battleItem = Instantiate(Resources.Load("Prefabs/Attack/battleItem")) as GameObject;
            GsAttackMember member = battleItem.GetComponent<GsAttackMember>();
            member.onInitPKTerm(itemPanel, item);
            atkMemberMap.Add(item.No, member);
        }
    }

    void ParseLog(string str)
    {
        logs = null;
        count = 0;
        // Entries are separated by '@', and empty entries are dropped. An empty log goes straight
        // to the result.
        logs = str.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
        PlayNum(count);
    }

    private void PlayNum(int _index)
    {
        // Also reached at once when the log has no entries.
        if (_index >= logs.Length)
        {
            Singleton<SoundManager>.Instance.stopPlayAudio(audiosources[0]);
            showResult();
            return;
        }
        Debuger.Log("PlayNum:" + logs[_index]);

        string str = logs[_index];
        // An entry is comma-separated and its first field selects the action.
        string[] substr = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        count++;
        // A code that matches no case calls nothing, so the replay does not continue past it.
        switch (substr[0])
        {
            case "m":
                // Format "m,id,x,y", where x and y are a board column and row.
                OnMove(int.Parse(substr[1]), int.Parse(substr[2]), int.Parse(substr[3]));
                break;
            case "a":
                // The sound name ends with the attacker's weapontype, for example "baseattack_3".
                // The sound is skipped if the attacker has already died.
                if (termMap.ContainsKey(int.Parse(substr[1])))
                {
                    Singleton<SoundManager>.Instance.playAudio(audiosources[1], "baseattack_"+termMap[int.Parse(substr[1])].weapontype, 2, false);
                }
                // Format "a,attacker,target,hp,crit,doublehit".
                OnAttack(int.Parse(substr[1]), int.Parse(substr[2]), int.Parse(substr[3]), int.Parse(substr[4]), int.Parse(substr[5]));
                break;
            case "s":
                OnStat(int.Parse(substr[1]), int.Parse(substr[2]));
                break;
            case "k":
                if (termMap.ContainsKey(int.Parse(substr[1])))
                {
                    Singleton<SoundManager>.Instance.playAudio(audiosources[1], "skillattack_" + termMap[int.Parse(substr[1])].weapontype, 2, false);
                }
                UseSkill(str);
                break;
            case "o":
                OnDie(int.Parse(substr[1]));
                break;
            case "b":
                OnBuff(str);
                break;
            case "v":
                OnRemoveBuff(str);
                break;
            default:
                break;
        }
    }

    void OnMove(int id, int x, int y)
    {
        GsAttackMember atkMember = atkMemberMap[id];
        // A cell outside 0–4 throws IndexOutOfRangeException. For example, "m,7,4,0" moves member
        // 7 to (400, 400).
        MyPoint myPos = memberPos[x, y];
        atkMember.OnMove(myPos.x, myPos.y, OnCompleteMove);
    }

    public void OnCompleteMove()
    {
        PlayNum(count);
    }

    /// <summary>
    /// An attacker missing from the map is skipped and the replay advances. A target gone in
    /// OnCompleteAttack leaves no callback, so the replay stops at this entry.
    /// </summary>
    void OnAttack(int id, int desId, int hpvalue, int crit, int douhit)
    {
        if (atkMemberMap.ContainsKey(id))
        {
            GsAttackMember atkMember = atkMemberMap[id];
            atkMember.gameObject.transform.SetAsLastSibling();
            // Passes 0 where UseSkill passes the skill entry's fifth field, and passes douhit
            // through.
            atkMember.OnAttack(() =>
            {
                OnCompleteAttack(desId, hpvalue, crit);
            }, 0, douhit);
        }
        else
        {
            PlayNum(count);
        }
    }

    public void OnCompleteAttack(int desId,int hpvalue,int crit)
    {
        if (atkMemberMap.ContainsKey(desId))
        {
            GsAttackMember atkMember = atkMemberMap[desId];
            atkMember.Beingbeaten(hpvalue, crit, OnCompleteBeingbeaten);
        }
    }

    public void OnCompleteBeingbeaten()
    {
        PlayNum(count);
    }

    /// <summary>
    /// Stat 4 plays a dodge and continues the replay when it ends. Any other value moves the member
    /// to the front and continues at once.
    /// </summary>
    public void OnStat(int id, int stat )
    {
        // Indexed without a check, so the id must not have died earlier in the log.
        GsAttackMember atkMember = atkMemberMap[id];
        atkMember.gameObject.transform.SetAsLastSibling();
        if (stat == 4)
        {
            atkMember.OnDodge(OnCompleteDodge);
        }
        else
        {
            PlayNum(count);
        }
    }

    public void OnCompleteDodge()
    {
        PlayNum(count);
    }

    public void UseSkill(string str)
    {
        // Format "k,attacker,skillId,skillType,f4,counter,target1,target2,…". For example,
        // "k,3,101,2,1,0,5,8" rebuilds _skill as "5,8,".
        string[] skillLog = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        string _skill = string.Empty;
        for (int i = 6; i < skillLog.Length; i++)
        {
            _skill += skillLog[i] + ",";
        }
        if (atkMemberMap.ContainsKey(int.Parse(skillLog[1])))
        {
            GsAttackMember atkMember = atkMemberMap[int.Parse(skillLog[1])];
            atkMember.gameObject.transform.SetAsLastSibling();           
            zTerm term = termMap[int.Parse(skillLog[1])];
            // A non-zero counter field plays OnFanjiAttack before the skill animation.
            if (int.Parse(skillLog[5]) != 0)
            {
                atkMember.OnFanjiAttack();
            }
            atkMember.ShowSkillName(int.Parse(skillLog[2]), int.Parse(skillLog[3]));
            atkMember.OnAttack(() =>
            {
                // Hands on the attacker's term code, not its No, as the first argument.
                OnUseSkillComplete(term.code, int.Parse(skillLog[2]), int.Parse(skillLog[3]), _skill);
            }, int.Parse(skillLog[4]), 0);
        }
        else
        {
            OnSkillBeingbeatenSkillComplete();
        }
    }

    public void OnUseSkillComplete(int atkMId , int skillId, int skillType, string des)
    {
        string[] desStr = des.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        TweenCallback onBeingbeatenSkillComplete = null;
        // Only the last target gets the continuation callback and the others get null, so the
        // replay advances when the last target's animation ends. With no targets, nothing is
        // passed and the replay stops here.
        for (int i = 0; i < desStr.Length; i++)
        {
            if (i == desStr.Length - 1)
            {
                onBeingbeatenSkillComplete = OnSkillBeingbeatenSkillComplete;
            }
            // Targets are indexed without a check and must still be alive.
            GsAttackMember beingbeatenMember = atkMemberMap[int.Parse(desStr[i])];
            beingbeatenMember.BeingbeatenSkill(atkMId, skillId, skillType, onBeingbeatenSkillComplete);
        }
    }

    public void OnSkillBeingbeatenSkillComplete()
    {
        PlayNum(count);
    }

    public void OnBuff(string str)
    {
        // Groups are ';'-separated. The first group still starts with the "b" code, so its fields
        // sit one place later than in the others. For example, "b,4,a,b,c,d,e;6,a,b,c,d,e" targets
        // members 4 and 6.
        string[] buffLog = str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        TweenCallback onBuffComplete = null;
        for (int i = 0; i < buffLog.Length; i++)
        {
            if (i == buffLog.Length - 1)
            {
                onBuffComplete = OnBuffComplete;
            }
            string[] buff = buffLog[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            GsAttackMember atkMember = null;
            int id = 0;
            if (i == 0)
            {
                id = int.Parse(buff[1]);
                if (atkMemberMap.ContainsKey(id))
                {
                    atkMember = atkMemberMap[id];
                    atkMember.OnBuff(int.Parse(buff[2]), int.Parse(buff[3]), int.Parse(buff[4]), int.Parse(buff[5]), int.Parse(buff[6]), onBuffComplete);
                }
                else
                {
                    // Only the last group holds a non-null callback, so a missing member there
                    // calls it directly to keep the replay going.
                    if (onBuffComplete != null)
                    {
                        onBuffComplete();
                    }
                }
               
            }
            else
            {
                id = int.Parse(buff[0]);
                if (atkMemberMap.ContainsKey(id))
                {
                    atkMember = atkMemberMap[id];
                    atkMember.OnBuff(int.Parse(buff[1]), int.Parse(buff[2]), int.Parse(buff[3]), int.Parse(buff[4]), int.Parse(buff[5]), onBuffComplete);
                }
                else
                {
                    if (onBuffComplete != null)
                    {
                        onBuffComplete();
                    }
                }
            }
        }

    }

    public void OnBuffComplete()
    {
        PlayNum(count);
    }

    public void OnRemoveBuff(string str)
    {
        // Uses the same group layout as OnBuff, with the first group shifted by the leading code.
        string[] removeLog = str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < removeLog.Length; i++)
        {
            string[] remove = removeLog[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            GsAttackMember atkMember;
            int id = 0;
            if (i == 0)
            {
                id = int.Parse(remove[1]);
                atkMember = atkMemberMap[id];
                // The buff is removed only when the field after the buff id is zero or less.
                if (int.Parse(remove[3]) <= 0)
                {
                    atkMember.RemoveBuff(int.Parse(remove[2]));
                }
            }
            else
            {
                id = int.Parse(remove[0]);
                atkMember = atkMemberMap[id];
                if (int.Parse(remove[2]) <= 0)
                {
                    atkMember.RemoveBuff(int.Parse(remove[1]));
                }
            }
           
        }
        // Continues at once without waiting for any removal animation.
        PlayNum(count);
    }

    public void OnDie(int id)
    {
        // A death entry for an id that is not in the map does not call PlayNum, so the replay
        // halts at that entry.
        if (atkMemberMap.ContainsKey(id))
        {
            GsAttackMember atkMember = atkMemberMap[id];
            atkMember.OnDie();
            // Dropping the id from both maps makes later checked entries for this member skip it.
            OnRemoveMember(id);
            OnRemoveTermMember(id);
            PlayNum(count);
        }
    }
    //移除战斗人员
    void OnRemoveMember(int id)
    {
        if (atkMemberMap.ContainsKey(id))
        {
            atkMemberMap.Remove(id);
        }
    }
    //移除term
    void OnRemoveTermMember(int id)
    {
        if (termMap.ContainsKey(id))
        {
            termMap.Remove(id);
        }
    }

    void showResult()
    {
        // Win or loss depends only on whether winnerID equals the "uid" stored in GameProperty.
        if (winnerID == Singleton<GsGameData>.Instance.GameProperty.GetIntValue("uid"))
        {
            Singleton<SoundManager>.Instance.playAudio(audiosources[1], "attack_win", 2, false);
            win_panel.gameObject.SetActive(true);
            if (IsShowResult)
            {
                // Queues one tip each for exp and prestige, plus a third with the prop's name only
                // when propcode exists in propCfgMap.
                Singleton<UIManager>.Instance.tips.Enqueue("获得 " + exp + "经验");
                Singleton<UIManager>.Instance.tips.Enqueue("获得 " + prestige + "威望");
                if (Singleton<GsGameData>.Instance.propCfgMap.ContainsKey(propcode))
                {
                    Singleton<UIManager>.Instance.tips.Enqueue("获得 " + Singleton<GsGameData>.Instance.propCfgMap[propcode].name);
                }
                Singleton<UIManager>.Instance.ShowMessage("");
            }
        }
        else
        {
            Singleton<SoundManager>.Instance.playAudio(audiosources[1], "attack_failure", 2, false);
            failure_panel.gameObject.SetActive(true);
            if (IsShowResult)
            {
                // On a loss, the prestige value is shown as a single message on this form.
                Singleton<UIManager>.Instance.TestShowMessage(this.transform, "损失 " + prestige + "威望");
            }
        }
    }
    void OnClickClose(GameObject go)
    {
        if (Singleton<GsGameData>.Instance.bgmSwitch)
        { Singleton<SoundManager>.Instance.continuePlayAudio(cameraSource); }
        // Destroying the form ends it; the resumed camera audio is the only state restored.
        Destroy(this.gameObject);
    }

    void OnDestory()
    {
        atkMemberMap.Clear();
        atkMemberMap = null;
        termMap.Clear();
        termMap = null;
    }
}
