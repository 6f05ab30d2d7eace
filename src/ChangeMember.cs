/*
 * Lets the player fill or swap one formation slot: a top area shows the member now in the slot,
 * and a scrolling list below shows every member whose place is 0, highest combat first. Buttons
 * carry the member id and slot in their GameObject names ("btnUp_id_place", "btnDown_id_place"),
 * and the click handlers split those names apart to send formation requests through the game
 * network. Server replies come back through OnRecvFormationUp and OnRecvFormationDown, which move
 * the member's row between the list and the top area and raise OnClickUp or OnClickDown. OnInit
 * must run after Awake, because it writes into the title and panels that Awake looks up.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using System.Linq;
public class ChangeMember : GsUIForm {

    private Button btnClose;
    private Transform currMemberPanel;
    private Transform memberPanel;
    /// <summary>
    /// Both events pass a member id and the formation slot involved.
    /// </summary>
    public delegate void OnChange(int id,int pos);
    /// <summary>
    /// OnRecvFormationUp invokes this directly, so a handler must be attached before a reply
    /// arrives or the call throws; OnClickDown is invoked the same way.
    /// </summary>
    public event OnChange OnClickUp;
    public event OnChange OnClickDown;
    /// <summary>
    /// List rows keyed by member id; Dictionary.Add throws on a duplicate key, so an id can be
    /// listed only once at a time.
    /// </summary>
    private Dictionary<int, GameObject> memberObjMap = new Dictionary<int, GameObject>();
    /// <summary>
    /// Head icons of the list rows, keyed like memberObjMap; DeleteMember removes an id from both
    /// maps together.
    /// </summary>
    private Dictionary<int, GameObject> headObjMap = new Dictionary<int, GameObject>();
    /// <summary>
    /// The single top-area row for the member occupying the slot, or null when none is shown.
    /// </summary>
    private GameObject currMember;
    private GameObject currHead;
    private Text myTitle;
    /// <summary>
    /// Slot this form was opened for; every up request and every re-listed member uses it.
    /// </summary>
    private int myPlace;
    /// <summary>
    /// Id of the member now shown in the slot, 0 when the slot is empty; AddCurrMember reads it to
    /// decide whether to take the old occupant down first.
    /// </summary>
    private int myId;
    void Start()
    {

    }
    
	/// <summary>
	/// Finds the title, the top area and the list content by path under this form, and hooks the
	/// close button to OnClose.
	/// </summary>
	public override void Awake () {
        myParentPanel = transform;
        myTitle = myParentPanel.Find("bg_title/Text").GetComponent<Text>();
        currMemberPanel = myParentPanel.Find("top/member_item_panel");
        memberPanel = myParentPanel.Find("bottom/scrollView/content");

        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
	}

    //0上阵 1更换
    public void OnInit(int type,int place,int id = 0){
        // Type 0 fills an empty slot, so only the list is built; type 1 swaps, so the current
        // member goes on top first, e.g. OnInit(1, 3, 42) shows member 42 for slot 3 and then
        // lists the unplaced members. No other type changes the title or builds rows.
        myPlace = place;
        myId = id;
        Debuger.Log("change member place:" + myPlace);
        if(type == 0){//上阵
            myTitle.text = "上阵成员";
            ShowMember(place);
        }else if(type == 1){
            myTitle.text = "成员更换";
            AddCurrMember(id,place);
            ShowMember(place);
        }
    }


    private void ShowMember(int _place){
        // Queries the shared member list for members not in any formation; each row's button is
        // tagged with _place, the slot being filled.
        var list = from zmember in Singleton<GsGameData>.Instance.memberList
                    where zmember.place == 0
                    orderby zmember.combat descending
                    select zmember;
        foreach (var member in list) {
            AddMember(member.id, _place);
        }
    }
    //上阵人员
    public void UpMember(GameObject go){
        // The name "btnUp_<id>_<pos>" splits so that ary[1] is the member id and ary[2] the slot;
        // int.Parse throws if either part is not a number.
        string[] ary = go.name.Split('_');
        int id = int.Parse(ary[1]);
        int pos = int.Parse(ary[2]);
        // When the character panel exists in the scene it is told about the change at once, before
        // the server answers.
        GameObject go1 = GameObject.Find("Canvas/container/juese_panel");
        if(go1 != null){
            PlayerProperty f = go1.GetComponent<PlayerProperty>();
            f.SetBtnChangeMember(id, pos);
        }
        // The request carries myPlace, the slot this form edits, not the pos read from the name.
        Singleton<GsGameData>.Instance.gamenet.SendFormationUp(id,myPlace);
    }
    //下阵人员
    public void DownMember(GameObject go){
        string[] ary = go.name.Split('_');
        int id = int.Parse(ary[1]);
        int pos = int.Parse(ary[2]);
        // The reply is handled in OnRecvFormationDown.
        Singleton<GsGameData>.Instance.gamenet.SendFormationDown(id,0);
    }

    public void OnRecvFormationDown(int id){
        // The top row is destroyed and the member is listed again with myPlace so it can be placed
        // back; the new list row is appended at the end, not sorted by combat.
        DeleteCurrMember();
        AddMember(id,myPlace);
        OnClickDown(id, myPlace);
    }
    //处理返回
    public void OnRecvFormationUp(int id,int pos){
        // AddCurrMember runs before myId is updated, so its check still sees the previous occupant
        // and can take it down first.
        AddCurrMember(id, pos);
        DeleteMember(id);
        OnClickUp(id,pos);
        myId = id;
    }

    

    //添加当前成员
    private void AddCurrMember(int _id, int place) {
        // Swap case: with member 7 in the slot and member 9 arriving, OnRecvFormationDown(7)
        // destroys the old top row, lists 7 again and raises OnClickDown(7, myPlace).
        if (currMember != null && myId != 0) {
            OnRecvFormationDown(myId);
        }
        currMember = (GameObject)Instantiate(Resources.Load("Prefabs/juese/member_exist_item"));
        currMember.transform.SetParent(currMemberPanel, false);
        Transform head = currMember.transform.Find("equip_icon_panel");
        Text mName = currMember.transform.Find("equip_name").GetComponent<Text>();
        Text mCombat = currMember.transform.Find("combat/cambatVal").GetComponent<Text>();
        Text mHp = currMember.transform.Find("hp/val_text").GetComponent<Text>();
        Text mInternalForce = currMember.transform.Find("internal_force/val_text").GetComponent<Text>();
        Text skill = currMember.transform.Find("skill_info").GetComponent<Text>();
        skill.text = "武学:";
        Button btnDown = currMember.transform.Find("btn_rest").GetComponent<Button>();
        // An unknown id leaves the prefab's default texts and leaves its button unwired.
        if (Singleton<GsGameData>.Instance.memberMap.ContainsKey(_id)) {
            Assets.Scripts.Game.Framework.zMember member = Singleton<GsGameData>.Instance.memberMap[_id];
            mName.text = member.nickname;
            mCombat.text = member.combat.ToString();
            mHp.text = member.hp.ToString();
            mInternalForce.text = member.mp.ToString();
            for (int i = 0; i < member.skillList.Count; i++) {
                // Each skill code is looked up in the skill config, and the names follow the
                // label, each with a trailing space; a missing code throws KeyNotFoundException.
                skill.text += Singleton<GsGameData>.Instance.skillCfgMap_1[member.skillList[i].code].name + " ";
            }
            // Only one top head is kept, so any earlier one is destroyed before the new one is
            // made.
            if (currHead != null) {
                Destroy(currHead);
                currHead = null;
            }
            currHead = (GameObject)Instantiate(Resources.Load("Prefabs/head"));
            sHeadIcon hIcon = currHead.GetComponent<sHeadIcon>();
            currHead.transform.SetParent(head, false);
            hIcon.SetHeadImg(member.mHead,true);
            hIcon.SetLv(member.level);
            hIcon.setRan(member.reincarnation);
            hIcon.setHeadBg(member.life);

            // Encodes the member id and slot for DownMember to split back out.
            btnDown.name = "btnDown_" + member.id + "_" + place;
            EventTriggerListener.Get(btnDown.gameObject).onClick = DownMember;
        }
    }

    //添加
    private void AddMember(int _id,int _place) {

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/juese/member_item"));
        obj.transform.SetParent(memberPanel, false);
        Transform head = obj.transform.Find("equip_icon_panel");
        Text mName = obj.transform.Find("equip_name").GetComponent<Text>();
        Text mCombat = obj.transform.Find("combat/cambatVal").GetComponent<Text>();
        Text mHp = obj.transform.Find("hp/val_text").GetComponent<Text>();
        Text mInternalForce = obj.transform.Find("internal_force/val_text").GetComponent<Text>();
        Text skill = obj.transform.Find("skill_info").GetComponent<Text>();
        skill.text ="武学:";
        Button btnChange = obj.transform.Find("btn_change").GetComponent<Button>();
        if(Singleton<GsGameData>.Instance.memberMap.ContainsKey(_id)){
            Assets.Scripts.Game.Framework.zMember member = Singleton<GsGameData>.Instance.memberMap[_id];
            
            // Marks the member as out of formation in shared data, so ShowMember lists it the next
            // time the form opens.
            member.place = 0;
            
            mName.text = member.nickname;
            mCombat.text = member.combat.ToString();
            mHp.text = member.hp.ToString();
            mInternalForce.text = member.mp.ToString();
            for (int i = 0; i < member.skillList.Count; i++) {
                skill.text += Singleton<GsGameData>.Instance.skillCfgMap_1[member.skillList[i].code].name + " ";
            }
            GameObject mhead = (GameObject)Instantiate(Resources.Load("Prefabs/head"));
            mhead.transform.SetParent(head,false);
            mhead.GetComponent<sHeadIcon>().SetHeadImg(member.mHead,true);
            mhead.GetComponent<sHeadIcon>().SetLv(member.level);
            mhead.GetComponent<sHeadIcon>().setRan(member.reincarnation);
            mhead.GetComponent<sHeadIcon>().setHeadBg(member.life);
            btnChange.name = "btnUp_" + member.id + "_" + _place;
            EventTriggerListener.Get(btnChange.gameObject).onClick = UpMember;

            // Both this Add and the memberObjMap.Add below throw if the id is already listed.
            headObjMap.Add(_id,mhead);
            
        }
        // The row is registered even for an unknown id, so DeleteMember can still remove it.
        memberObjMap.Add(_id,obj);
    }

    private void DeleteCurrMember(){
        if(currMember != null){
            
            Destroy(currMember);
            currMember = null;
        }
        
    }

    private void DeleteMember(int _id){
        if(headObjMap.ContainsKey(_id)){
            
            Destroy(headObjMap[_id]);
            headObjMap.Remove(_id);
        }
        
        if(memberObjMap.ContainsKey(_id)){
            
            Destroy(memberObjMap[_id]);
            memberObjMap.Remove(_id);
        }
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// Destroys every row and icon this form created, then drops both maps.
    /// </summary>
    public override void OnDestory () {
        if(currHead != null){
            Destroy(currHead);
            currHead = null;
        }

        if(currMember != null){
            Destroy(currMember);
            currMember = null;
        }

        foreach(GameObject obj in headObjMap.Values){
            Destroy(obj);
        }

        headObjMap.Clear();
        headObjMap = null;

        foreach (GameObject obj in memberObjMap.Values) {
            Destroy(obj);
        }

        memberObjMap.Clear();
        memberObjMap = null;
    }

  
}
