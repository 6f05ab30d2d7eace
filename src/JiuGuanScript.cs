/*
 * Runs the tavern recruit screen: Start asks the server for the recruit list, and InitRecruitInfo
 * takes the reply, sets up the refresh button and dialog line, and starts a coroutine that builds
 * the offered candidates into the members array and the three npcs slots. Clicking a slot opens a
 * detail form for its candidate, and the recruit button asks for confirmation before sending the
 * recruit request. AddToMember then takes the server's new id and puts the stored candidate into
 * the shared member map and list. RecruitID is set by OnRecruit and read by AddToMember, so a
 * reply is applied to the candidate whose recruit button was clicked last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using LitJson;

public class JiuGuanScript : GsUIForm {
    public Transform npc_panel;
    private Button btn_flush;
    private Button btn_close;
    private JsonData myjson;
    /// <summary>
    /// Slot transforms set in the Inspector; Awake wires the first three, so the array needs at
    /// least three.
    /// </summary>
    public Transform[] npcs;
    /// <summary>
    /// Candidates by slot index 0 to 2; each stays null until the list coroutine fills it.
    /// </summary>
    private Assets.Scripts.Game.Framework.zMember[] members = new zMember[3];
    private List<zMember> memberList;
    private int RecruitID;
    private Transform bottomCanvas;
    private Text Dialog;

	void Awake(){
        myParentPanel = transform;
        bottomCanvas = GameObject.Find("bottomCanvas").transform;
        Dialog = myParentPanel.Find("dialog/Text").GetComponent<Text>();

        memberList = new List<zMember>();

        btn_flush = myParentPanel.Find("btn_flush").GetComponent<Button>();
        EventTriggerListener.Get(btn_flush.gameObject).onClick = OnFlushNpc;

        btn_close = myParentPanel.Find("btn_close").GetComponent<Button>();
        EventTriggerListener.Get(btn_close.gameObject).onClick = OnClose;

        for (int i = 0; i < 3; i++) {
            EventTriggerListener.Get(npcs[i].gameObject).onClick = OnClickInfo;
        }
    }

    void Start() {
        Singleton<GsGameData>.Instance.gamenet.SendGetRecruitList(0,0);
    }

    public void InitRecruitInfo(JsonData json){
        // A nonzero "flash" switches refresh to the paid path; the value is stored in the button
        // name as "btn_flush_<flash>" for OnFlushNpc to read as str[2].
        int flush = (int)json["flash"];
        btn_flush.name = "btn_flush";
        btn_flush.name += "_" +flush;
        if(flush != 0){
            btn_flush.transform.Find("Text").GetComponent<Text>().text = "元宝刷新";
        }
        myjson = json["mlist"];
        int flushTime = (int)json["flashtime"];
        // Picks one of five dialog lines by refresh count: 1 to 4 map to indexes 0 to 3, and
        // multiples of 5 map to 4, e.g. 7 gives 1 and 10 gives 4.
        Dialog.text = Singleton<Config>.Instance.getDialogByindex(flushTime % 5 == 0 ? 4 : (flushTime%5)-1);
        StartCoroutine(InitRecruitNpc());
    }

    public IEnumerator InitRecruitNpc() {
        // Entry i is written to members[i], so the list can hold at most three candidates.
        for (int i = 0; i < myjson.Count; i++) {
            // Each candidate is built from scratch with place 1 and zero experience; the JSON
            // "force" field becomes combat.
            members[i] = new zMember {
                id = (int)myjson[i]["id"],
                nickname = (string)myjson[i]["nickname"],
                place = 1,
                dodge = (int)myjson[i]["dodge"],
                attack_rate = (int)myjson[i]["attack_skill_rate"],
                mp = (int)myjson[i]["mp"],
                defend_rate = (int)myjson[i]["defend_skill_rate"],
                level = (int)myjson[i]["level"],
                hp = (int)myjson[i]["hp"],
                shenfa_points = (int)myjson[i]["shenfa_points"],
                critchance = (int)myjson[i]["critchance"],
                max_attack = (int)myjson[i]["max_attack"],
                speed = (int)myjson[i]["speed"],
                lidao_points = (int)myjson[i]["lidao_points"],
                hit = (int)myjson[i]["hit"],
                min_attack = (int)myjson[i]["min_attack"],
                exert = (int)myjson[i]["exert"],
                crit = (int)myjson[i]["crit"],
                combat = (int)myjson[i]["force"],
                gengu_points = (int)myjson[i]["gengu_points"],
                defense = (int)myjson[i]["defense"],
                unload = (int)myjson[i]["unload"],
                neigong_points = (int)myjson[i]["neigong_points"],
                reincarnation = (int)myjson[i]["reincarnation"],
                userdanyaonum = 0,
                exp = 0,
                levelexp = 0,
                life = (int)myjson[i]["life"]
            };
            for (int j = 0; j < myjson[i]["diyface"].Count; j++) {
                // Face values are copied into the head in order.
                members[i].mHead.Heads[j] = (int)myjson[i]["diyface"][j];
            }
            npcs[i].Find("head").GetComponent<sHeadIcon>().SetHeadImg(members[i].mHead,false);
            npcs[i].Find("head").GetComponent<sHeadIcon>().setHeadBg(members[i].life);
            members[i].skillMap.Clear();
            members[i].skillList.Clear();
            for (int j = 0; j < myjson[i]["slist"].Count; j++) {
                zSkill zSkill = JsonMapper.ToObject<zSkill>(myjson[i]["slist"][j].ToJson());
                zSkill.used = false;
                zSkill.skilltype = 1;
                Debuger.Log(zSkill.code);
                zSkill.quality = Singleton<GsGameData>.Instance.skillCfgMap_1[zSkill.code].quality_id;
                // Defence skills take slot defend_place + 5, e.g. 1 becomes 6; other skills take
                // attack_place. A skill whose slot is 0 or already taken is left out, so the first
                // skill for a slot wins.
                int pos = zSkill.defend_place > 0 ? zSkill.defend_place + 5 : zSkill.attack_place;
                if (pos != 0 && !members[i].skillMap.ContainsKey(pos)) {
                    zSkill.used = true;
                    members[i].skillMap.Add(pos, zSkill);
                    members[i].skillList.Add(zSkill);
                }
            }
            // Child 4 is the recruit button: if "hasget" is 0 it turns white, becomes clickable
            // and is named "btn_recruit_<slot 1-3>_<id>"; otherwise it is tinted cyan and its
            // click handler is cleared.
            if ((int)myjson[i]["hasget"] == 0) {
                npcs[i].GetChild(4).GetComponent<Image>().color = new Color(1, 1, 1);
                EventTriggerListener.Get(npcs[i].GetChild(4).gameObject).onClick = OnRecruit;
                npcs[i].GetChild(4).name = "btn_recruit_"+(i+1);
                npcs[i].GetChild(4).name += "_" + ((int)myjson[i]["id"]);
            } else {
                npcs[i].GetChild(4).GetComponent<Image>().color = new Color(0f, 1f, 1f);
                EventTriggerListener.Get(npcs[i].GetChild(4).gameObject).onClick = null;
            }
            yield return null;
        }
        StopCoroutine(InitRecruitNpc());
    }

    public void OnClickInfo(GameObject go){
        // The second part of the slot's name is read as a 1-based slot number.
        string[] str = go.name.Split('_');
        // A slot has no member before the list has loaded it, or when fewer than three are offered.
        if (members[int.Parse(str[1]) - 1] == null) {
            return;
        }
        memberList.Clear();
        memberList.Add(members[int.Parse(str[1]) - 1]);
        GameObject info = Singleton<UIManager>.Instance.CreateForm(myParentPanel, "FriendsInfo", "Prefabs/Friends/FriendInfo");
        info.GetComponent<FriendDetailPanel>().onInit(members[int.Parse(str[1]) - 1].id, memberList);
    }

    private void OnFlushNpc(GameObject go) {
        string[] str = go.name.Split('_');
        // A nonzero price flag takes the paid path, through the tips panel when that setting is
        // on, whose confirm calls DoFlush; flag 0 sends a free refresh.
        if (int.Parse(str[2]) > 0){
            if (Singleton<Config>.Instance.Tips_JiuGuan) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Base/tips_panel"));
                obj.transform.SetParent(bottomCanvas, false);
                TipsPanel panel = obj.GetComponent<TipsPanel>();
                panel.onInit(TipsPanel.TipPanel.JiuGuan, DoFlush, 20, string.Empty);
            }
            else {
                DoFlush();
            }

        } else {
            Singleton<GsGameData>.Instance.gamenet.SendGetRecruitList(1, 0);
        }
    }
    
    public void DoFlush(){
        
        // The "acer" balance is checked here before the paid refresh is sent, and the cost message
        // is shown before the server answers.
        if(Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer") >= 20){
            Singleton<UIManager>.Instance.TestShowMessage(transform,"花费20元宝");
            Singleton<GsGameData>.Instance.gamenet.SendGetRecruitList(1, 1);
        }else{
            Singleton<UIManager>.Instance.TestShowMessage(transform,"元宝不足");
        }
    }

    private void OnRecruit(GameObject go) {
        string[] str = go.name.Split('_');
        // From "btn_recruit_<slot>_<id>", str[2] is the 1-based slot, stored 0-based, and str[3]
        // is the id sent once the player confirms.
        RecruitID = int.Parse(str[2]) - 1;
        Assets.Scripts.Game.Framework.zMember member = members[RecruitID];
        Singleton<UIManager>.Instance.ShowAlertView("确定招募该成员?","招募成员",(a) => { Singleton<GsGameData>.Instance.gamenet.SendRecruitMember(int.Parse(str[3])); });
    }

    public void AddToMember(int id){
        Assets.Scripts.Game.Framework.zMember member = members[RecruitID];
        // The candidate takes the id the server assigned and is marked out of formation;
        // memberMap.Add and equipCallFlags.Add throw if that id is already present.
        member.id = id;
        member.place = 0;
        Singleton<GsGameData>.Instance.memberMap.Add(id,member);
        Singleton<GsGameData>.Instance.memberList.Add(member);
        Singleton<GsGameData>.Instance.equipCallFlags.Add(id, true);
        Singleton<UIManager>.Instance.TestShowMessage(transform, "招募成员成功");
    }

    public override void OnDestory() {
        // Clears every candidate slot.
        for (int i = 0; i < 3; i++) {
            members[i] = null;
        }
    }

}
