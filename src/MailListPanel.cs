/*
 * Lists every mail in GsGameData.mailData as a row and handles the bottom-bar actions. Each row's
 * GameObject is named with its mail id and stored in mailObgList under that id, and the click,
 * claim and delete handlers recover ids from there. Opening a row sends a read request and creates
 * MailInfoPanel. A claim reply passed to getAttachById marks the mail claimed, redraws its row and
 * forwards the id to MailInfoPanel if that panel is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;

/// <summary>
/// 邮件列表面板
/// </summary>
public class MailListPanel : GsUIForm
{

    private Button btnClose;
    private Transform listPanel;
    private Button btnSelectAll;
    private Button btnDel;
    private Button btnSend;

    /// <summary>
    /// Maps mail id to row object; rebuilt by addMailItem and set to null by OnDestory.
    /// </summary>
    private Dictionary<int, GameObject> mailObgList;

    private void Awake()
    {

        myParentPanel = this.transform;
        mailObgList = new Dictionary<int, GameObject>();

        listPanel = myParentPanel.Find("scrollView/content");

        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();

        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;

        btnSend = myParentPanel.Find("bottom/sendMail").GetComponent<Button>();
        btnSelectAll = myParentPanel.Find("bottom/selectall").GetComponent<Button>();
        btnDel = myParentPanel.Find("bottom/delete").GetComponent<Button>();

        EventTriggerListener.Get(btnSend.gameObject).onClick = onWriteMail;
        EventTriggerListener.Get(btnSelectAll.gameObject).onClick = onSelectAll;
        EventTriggerListener.Get(btnDel.gameObject).onClick = onDeleteMail;

    }

    /// <summary>
    /// 刷新邮件列表
    /// </summary>
    public void addMailItem()
    {

        //清理旧项
        if (mailObgList.Count > 0)
        {
            // Old rows are destroyed before the rebuild so that refreshing does not duplicate
            // rows.
            foreach (KeyValuePair<int, GameObject> kv in mailObgList)
            {
                Destroy(kv.Value);
            }
            mailObgList.Clear();
        }

        foreach (KeyValuePair<int, zMail> kv in Singleton<GsGameData>.Instance.mailData)
        {
            GameObject itemobj = Instantiate(Resources.Load("Prefabs/Mail/MailListItem")) as GameObject;
            itemobj.transform.SetParent(listPanel, false);
            // The name carries the id that showMailInfo parses back and sends with the read
            // request.
            itemobj.name = kv.Key.ToString();
            MailItem mailItem = itemobj.GetComponent<MailItem>();
            mailItem.initByData(kv.Value);

            EventTriggerListener.Get(itemobj).onClick = showMailInfo;

            mailObgList.Add(kv.Key, itemobj);
        }

    }


    /// <summary>
    /// 接收附件成功后,刷新状态
    /// </summary>
    /// <param name="mailId"></param>
    public void getAttachById(int mailId)
    {

        // The info-panel check below runs even when no row exists for the id.
        if (mailObgList.ContainsKey(mailId))
        {
            zMail mailData = Singleton<GsGameData>.Instance.mailData[mailId];
            mailData.hasget = 1;
            // Redrawing with hasget 1 shows the claimed sprite and label and removes the row's
            // claim handler.
            mailObgList[mailId].GetComponent<MailItem>().initByData(mailData);
        }

        //比邮件内容面板是否已打开并传发此方法

        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("MailInfoPanel"))
        {
            // The info panel is notified whatever mail it shows; onRecvGetAttach ignores ids that
            // don't match.
            var mailinfo = Singleton<UIManager>.Instance.UIFormMap["MailInfoPanel"];
            var component = mailinfo.GetComponent<MailInfoPanel>();
            component.onRecvGetAttach(mailId);
        }
    }

    public void showMailInfo(GameObject go)
    {
        // The read request goes out before the panel is created, using the row name as the id
        // string.
        Singleton<GsGameData>.Instance.gamenet.sendReadMail(go.name);

        GameObject mailInfoObj = Singleton<UIManager>.Instance.CreateForm(myParentPanel, "MailInfoPanel", "Prefabs/Mail/MailInfo");  //打开面板
        MailInfoPanel panel = mailInfoObj.GetComponent<MailInfoPanel>();
        panel.initById(int.Parse(go.name));
    }

    #region 底部按钮事件

    /// <summary>
    /// 全选
    /// </summary>
    /// <param name="go"></param>
    public void onSelectAll(GameObject go)
    {

        if (mailObgList.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<int, GameObject> kv in mailObgList)
        {
            Transform t = kv.Value.transform;
            Toggle tog = t.Find("Toggle").GetComponent<Toggle>();
            // Only ticks toggles; rows already ticked stay ticked and nothing is sent.
            tog.isOn = true;
        }

    }

    public void onDeleteMail(GameObject go)
    {

        if (mailObgList.Count == 0)
        {
            return;
        }
        string mailids = string.Empty;
        foreach (KeyValuePair<int, GameObject> kv in mailObgList)
        {
            Transform t = kv.Value.transform;
            Toggle tog = t.Find("Toggle").GetComponent<Toggle>();
            if (tog.isOn)
            {
                // Ticked ids build a comma list with a trailing comma in dictionary order; for
                // example, rows 3 and 7 ticked give "3,7,". With none ticked nothing is sent, and
                // no rows are removed here.
                mailids += kv.Key + ",";
            }
        }
        Debuger.Log("ondelemail" + mailids);
        if (mailids != string.Empty)
        {
            Singleton<GsGameData>.Instance.gamenet.sendDelMail(mailids);
        }
    }

    /// <summary>
    /// 写邮件
    /// </summary>
    /// <param name="go"></param>
    public void onWriteMail(GameObject go)
    {
        // SendMailPanel builds its recipient list from friendMap the first time its picker is
        // opened with friends present, so an empty map triggers a request first.
        if (Singleton<GsGameData>.Instance.friendMap.Count == 0)
        {
            Singleton<GsGameData>.Instance.gamenet.sendMyFriendlist();
        }

        GameObject writeMailObj = Singleton<UIManager>.Instance.CreateForm(myParentPanel, "SendMailPanel", "Prefabs/Mail/SendMailPanel");  //打开面板

    }

    public override void OnDestory()
    {
        // Destroys every row, then sets the dictionary to null.
        foreach (KeyValuePair<int, GameObject> kv in mailObgList)
        {
            Destroy(kv.Value);
        }
        mailObgList.Clear();
        mailObgList = null;
    }

    #endregion
}
