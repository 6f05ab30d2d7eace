/*
 * Composes a mail to a friend: the player picks a recipient from a list built from
 * GsGameData.friendMap, types text and sends it through gamenet. Each friend row's name encodes
 * nickname and uid, which selectFriend splits to fill the button label and toId. onSendMail
 * refuses to send while toId is still 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;

public class SendMailPanel : GsUIForm {

    private Button btnClose;
    private Button btnSend;
    private Button btnSeletcFriend;
  
    private InputField mailInputField;
    private GameObject listPanel;
    private Transform toListPanel;

    /// <summary>
    /// Maps friend uid to list row; once it has rows, the list is not built again.
    /// </summary>
    private Dictionary<int, GameObject> friendNameObjects;

    /// <summary>
    /// 0 means no recipient has been picked, which is the default before selectFriend runs.
    /// </summary>
    private int toId;

	private void Awake(){
        myParentPanel = this.transform;

        friendNameObjects = new Dictionary<int, GameObject>();

        listPanel = myParentPanel.Find("toList").gameObject;

        toListPanel = myParentPanel.Find("toList/content");

        mailInputField = myParentPanel.Find("InputField").GetComponent<InputField>();

        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;


        //发送按钮事件
        btnSend = myParentPanel.Find("btn").GetComponent<Button>();
        EventTriggerListener.Get(btnSend.gameObject).onClick = onSendMail;

        btnSeletcFriend = myParentPanel.Find("btn_tolist").GetComponent<Button>();

        EventTriggerListener.Get(btnSeletcFriend.gameObject).onClick = showFriendList;
        
	}

    public void showFriendList(GameObject go)
    {
        // Each click flips the list's visibility; rows are built on the first open that finds
        // friends.
        listPanel.SetActive(!listPanel.activeSelf);

        if (Singleton<GsGameData>.Instance.friendMap.Count > 0 && friendNameObjects.Count == 0)
        {
            foreach (KeyValuePair<int, zFriend> kv in Singleton<GsGameData>.Instance.friendMap)
            {
                GameObject itemobj = Instantiate(Resources.Load("Prefabs/Mail/ToNameItem")) as GameObject;
                itemobj.transform.SetParent(toListPanel, false);
                Text name = itemobj.transform.Find("Text").GetComponent<Text>();
                name.text = kv.Value.nickname;
                // The name is nickname_uid. selectFriend splits at the last underscore, so
                // nicknames containing '_' still work: "a_b_42" gives label "a_b" and id 42.
                itemobj.name = kv.Value.nickname + "_" + kv.Value.uid;
                EventTriggerListener.Get(itemobj).onClick = selectFriend;
                friendNameObjects.Add(kv.Value.uid, itemobj);
            }
        }
    }


    public void selectFriend(GameObject go)
    {
        string itemName = go.name;
        int sep = itemName.LastIndexOf('_');
        listPanel.SetActive(false);
        Text btnText = btnSeletcFriend.transform.Find("Text").GetComponent<Text>();
        btnText.text = itemName.Substring(0, sep);
        toId = int.Parse(itemName.Substring(sep + 1));
    }

    public void onSendMail(GameObject go)
    {
        if (toId == 0)
        {
            Singleton<UIManager>.Instance.ShowMessage("请选择收件人");
            return;
        }
        // The text is trimmed, and an empty message is still sent.
        string message = mailInputField.text.Trim();

        Singleton<GsGameData>.Instance.gamenet.sendSendMail(2,toId,message);

    }


    public override void OnDestory()
    {
        foreach (KeyValuePair<int, GameObject> kv in friendNameObjects)
        {
            Destroy(kv.Value);
        }
        // Destroys every row, then sets the dictionary to null.
        friendNameObjects.Clear();
        friendNameObjects = null;
    }

}
