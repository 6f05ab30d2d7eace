/*
 * Builds the friends form and keeps its three pages in step with the server's replies. The tab
 * buttons show one page and ask the server where needed. The replies come back through the public
 * on... and recv... methods, which rebuild the rows from the GsGameData maps, and each row's
 * buttons send one request for that friend's id. Rows of both lists share rowList and are told
 * apart by their parent, so rebuilding one page leaves the other page's rows alone. The search
 * keeps the found nickname for the add button and caches the found player's team, so the info
 * button asks for it only once.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The friends form: three pages, the friend list (GsGameData.friendMap), the pending requests
/// (GsGameData.applyFriendMap) with the switch that allows requests, and the player search. Each
/// friend or request is a FriendItem row whose buttons send the friend requests; friend and request
/// ids are zFriend.id, a player's team is asked by zFriend.uid.
/// </summary>
public class FriendsPanel : GsUIForm
{
    /// <summary>
    /// The uid of the player found by the last search.
    /// </summary>
    public int findFriendUid;

    /// <summary>
    /// The found player's team, by member id, once it has been asked for.
    /// </summary>
    public Dictionary<int, zMember> findFriendMap = new Dictionary<int, zMember>();

    /// <summary>
    /// Holds the same members as findFriendMap, in reply order; while it holds any, the info button
    /// shows them without asking the server.
    /// </summary>
    public List<zMember> FindFriendMemerList = new List<zMember>();

    private Transform friendPage;
    private Transform applyPage;
    private Transform findPage;
    private Transform friendContent;
    private Transform applyContent;
    private Toggle allowToggle;
    private InputField keyInput;
    private Transform findResult;
    /// <summary>
    /// Set by onFindFriend. The add button sends this, not the search field, so editing the field
    /// after a search still adds the player who was found.
    /// </summary>
    private string findNickname;
    private List<GameObject> rowList = new List<GameObject>();

    public override void Awake()
    {
        base.Awake();
        // All paths below are relative to this panel, so a renamed child in the prefab makes Find
        // return null and Awake fail.
        myParentPanel = transform;
        friendPage = myParentPanel.Find("friendPage");
        applyPage = myParentPanel.Find("applyPage");
        findPage = myParentPanel.Find("findPage");
        friendContent = friendPage.Find("scrollView/content");
        applyContent = applyPage.Find("scrollView/content");
        allowToggle = applyPage.Find("allowToggle").GetComponent<Toggle>();
        keyInput = findPage.Find("keyInput").GetComponent<InputField>();
        findResult = findPage.Find("result");

        EventTriggerListener.Get(myParentPanel.Find("btn_close").gameObject).onClick = OnClose;
        EventTriggerListener.Get(myParentPanel.Find("tabs/btn_friend").gameObject).onClick = OnClickFriendTab;
        EventTriggerListener.Get(myParentPanel.Find("tabs/btn_apply").gameObject).onClick = OnClickApplyTab;
        EventTriggerListener.Get(myParentPanel.Find("tabs/btn_find").gameObject).onClick = OnClickFindTab;
        EventTriggerListener.Get(findPage.Find("btn_search").gameObject).onClick = OnClickSearch;
        EventTriggerListener.Get(findResult.Find("btn_add").gameObject).onClick = OnClickAdd;
        EventTriggerListener.Get(findResult.Find("btn_info").gameObject).onClick = OnClickFindInfo;
        // Only a change made by the player is sent; showing the stored value changes nothing.
        allowToggle.onValueChanged.AddListener(delegate(bool isOn)
        {
            if (isOn != Singleton<GsGameData>.Instance.canAddfriend)
            {
                Singleton<GsGameData>.Instance.gamenet.sendSetAddFriendConf(isOn);
            }
        });
        // The friend page opens empty; its rows come only when onRecvMyFriends runs.
        ShowPage(friendPage);
    }

    private void ShowPage(Transform page)
    {
        // Exactly one of the three pages stays active, whichever of them is passed.
        friendPage.gameObject.SetActive(page == friendPage);
        applyPage.gameObject.SetActive(page == applyPage);
        findPage.gameObject.SetActive(page == findPage);
    }

    /// <summary>
    /// Friends already cached are shown at once; an empty cache asks the server.
    /// </summary>
    private void OnClickFriendTab(GameObject go)
    {
        ShowPage(friendPage);
        if (Singleton<GsGameData>.Instance.friendMap.Count > 0)
        {
            // An empty cache can't be told apart from having no friends, so a player with none
            // asks the server on every visit.
            onRecvMyFriends();
        }
        else
        {
            Singleton<GsGameData>.Instance.gamenet.sendMyFriendlist();
        }
    }

    private void OnClickApplyTab(GameObject go)
    {
        ShowPage(applyPage);
        // Requests are asked for on every visit; the rows appear when the reply calls
        // onRecvApplyFriends.
        Singleton<GsGameData>.Instance.gamenet.sendMyFriendlistForwait();
    }

    private void OnClickFindTab(GameObject go)
    {
        ShowPage(findPage);
    }

    public void onRecvMyFriends()
    {
        ClearRows(friendContent);
        foreach (zFriend friend in Singleton<GsGameData>.Instance.friendMap.Values)
        {
            Transform row = CreateRow(friendContent, friend);
            // These copies are taken for the delegates below, so each row's buttons keep the id
            // and uid of the friend the row was built for.
            int id = friend.id;
            int uid = friend.uid;
            // Friend rows and request rows share one prefab, so each list hides the other list's
            // buttons.
            row.Find("btn_agree").gameObject.SetActive(false);
            row.Find("btn_refuse").gameObject.SetActive(false);
            // sendState 0: no chivalry given today; getState 1: chivalry waiting to be collected.
            row.Find("btn_send").gameObject.SetActive(friend.sendState == 0);
            row.Find("btn_get").gameObject.SetActive(friend.getState == 1);
            EventTriggerListener.Get(row.Find("btn_send").gameObject).onClick = delegate(GameObject go) { Singleton<GsGameData>.Instance.gamenet.sendChivalrous(id); };
            EventTriggerListener.Get(row.Find("btn_get").gameObject).onClick = delegate(GameObject go) { Singleton<GsGameData>.Instance.gamenet.sendReceiveChivalrous(id); };
            EventTriggerListener.Get(row.Find("btn_del").gameObject).onClick = delegate(GameObject go) { Singleton<GsGameData>.Instance.gamenet.sendDelfriend(id); };
            // The info button asks by uid, while the other buttons use id; the team comes back
            // through showFriendInfo.
            EventTriggerListener.Get(row.Find("btn_info").gameObject).onClick = delegate(GameObject go) { Singleton<GsGameData>.Instance.gamenet.SendAllGetMember(uid); };
        }
    }

    /// <summary>
    /// Status 1 approves a request, 2 rejects it.
    /// </summary>
    public void onRecvApplyFriends()
    {
        ClearRows(applyContent);
        // Setting isOn fires onValueChanged, but the value equals canAddfriend, so the listener in
        // Awake sends nothing.
        allowToggle.isOn = Singleton<GsGameData>.Instance.canAddfriend;
        foreach (zFriend friend in Singleton<GsGameData>.Instance.applyFriendMap.Values)
        {
            Transform row = CreateRow(applyContent, friend);
            int id = friend.id;
            row.Find("btn_send").gameObject.SetActive(false);
            row.Find("btn_get").gameObject.SetActive(false);
            row.Find("btn_del").gameObject.SetActive(false);
            row.Find("btn_info").gameObject.SetActive(false);
            EventTriggerListener.Get(row.Find("btn_agree").gameObject).onClick = delegate(GameObject go) { Singleton<GsGameData>.Instance.gamenet.sendAuditfriend(1, id); };
            EventTriggerListener.Get(row.Find("btn_refuse").gameObject).onClick = delegate(GameObject go) { Singleton<GsGameData>.Instance.gamenet.sendAuditfriend(2, id); };
        }
    }

    private Transform CreateRow(Transform content, zFriend friend)
    {
        // Each row is named by friend id, e.g. FriendItem_12, so it can be found by path.
        GameObject row = Instantiate(Resources.Load("Prefabs/Friends/FriendItem")) as GameObject;
        row.name = "FriendItem_" + friend.id;
        row.transform.SetParent(content, false);
        // online 1 picks the first of the prefab's two sprites; any other value picks the second.
        row.GetComponent<Image>().sprite = row.GetComponent<FriendItem>().grSprites[friend.online == 1 ? 0 : 1];
        row.transform.Find("name").GetComponent<Text>().text = friend.nickname;
        row.transform.Find("force").GetComponent<Text>().text = "战力:" + friend.termforce;
        row.transform.Find("online").GetComponent<Text>().text = friend.online == 1 ? "在线" : "离线";
        // Registered here so that ClearRows can later destroy it.
        rowList.Add(row);
        return row.transform;
    }

    private void ClearRows(Transform content)
    {
        // Walking backwards keeps RemoveAt from skipping the next row. Only rows under content are
        // removed, so clearing the friend page keeps the request rows.
        for (int i = rowList.Count - 1; i >= 0; i--)
        {
            if (rowList[i].transform.parent == content)
            {
                Destroy(rowList[i]);
                rowList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Lights the "new" marks of the friend page (chivalry to collect) and the request page
    /// (requests waiting).
    /// </summary>
    public void updateNew()
    {
        // Each mark shows only when its flag is exactly 1.
        myParentPanel.Find("tabs/btn_friend/new").gameObject.SetActive(Singleton<GsGameData>.Instance.NewMessageFlag.GetIntValue("hasChivalrous") == 1);
        myParentPanel.Find("tabs/btn_apply/new").gameObject.SetActive(Singleton<GsGameData>.Instance.NewMessageFlag.GetIntValue("friendforwait") == 1);
    }

    /// <summary>
    /// After a gift ("send") or a collection ("get") the friend's row loses that button.
    /// </summary>
    public void recvChivalrous(int id, string type)
    {
        // id must be in friendMap, or the indexer throws. Setting sendState to 1 or getState to 0
        // makes the rebuild below hide that button.
        zFriend friend = Singleton<GsGameData>.Instance.friendMap[id];
        if (type == "send")
        {
            friend.sendState = 1;
        }
        else
        {
            friend.getState = 0;
        }
        onRecvMyFriends();
    }

    private void OnClickSearch(GameObject go)
    {
        // The raw field text goes as the key; the reply arrives through onFindFriend.
        Singleton<GsGameData>.Instance.gamenet.sendFindfriendinfo(keyInput.text);
    }

    public void onFindFriend(PlayerHead head, string nickname, string orgname, int termforce, int online)
    {
        findNickname = nickname;
        findResult.gameObject.SetActive(true);
        Transform headPanel = findResult.Find("headPanel");
        // Any earlier result's head is destroyed, so only the new one remains once the frame ends.
        for (int i = headPanel.childCount - 1; i >= 0; i--)
        {
            Destroy(headPanel.GetChild(i).gameObject);
        }
        GameObject headObj = Instantiate(Resources.Load("Prefabs/head")) as GameObject;
        headObj.transform.SetParent(headPanel, false);
        headObj.GetComponent<sHeadIcon>().SetHeadImg(head, false);
        findResult.Find("name").GetComponent<Text>().text = nickname;
        findResult.Find("org").GetComponent<Text>().text = orgname;
        findResult.Find("force").GetComponent<Text>().text = "战力:" + termforce;
        findResult.Find("online").GetComponent<Text>().text = online == 1 ? "在线" : "离线";
    }

    private void OnClickAdd(GameObject go)
    {
        Singleton<GsGameData>.Instance.gamenet.sendAddfriend(findNickname);
    }

    /// <summary>
    /// The found player's team is asked for once and then kept until the next search.
    /// </summary>
    private void OnClickFindInfo(GameObject go)
    {
        // An empty cache asks the server, so a found player whose team is empty is asked for on
        // every click.
        if (FindFriendMemerList.Count > 0)
        {
            ShowInfo(findFriendUid, FindFriendMemerList);
        }
        else
        {
            Singleton<GsGameData>.Instance.gamenet.SendAllGetMember(findFriendUid);
        }
    }

    /// <summary>
    /// Opens the team viewer (FriendsInfo) for uid's members.
    /// </summary>
    public void showFriendInfo(int uid, List<zMember> memberList)
    {
        // Only the searched player's team is cached, replacing the earlier one; a friend's team is
        // shown without being kept.
        if (uid == findFriendUid)
        {
            FindFriendMemerList.Clear();
            findFriendMap.Clear();
            for (int i = 0; i < memberList.Count; i++)
            {
                FindFriendMemerList.Add(memberList[i]);
                findFriendMap[memberList[i].id] = memberList[i];
            }
        }
        ShowInfo(uid, memberList);
    }

    private void ShowInfo(int uid, List<zMember> memberList)
    {
        // The team viewer is made under this panel and is given the uid and list it shows.
        GameObject info = Singleton<UIManager>.Instance.CreateForm(myParentPanel, "FriendsInfo", "Prefabs/Friends/FriendInfo");
        info.GetComponent<FriendDetailPanel>().onInit(uid, memberList);
    }
}
