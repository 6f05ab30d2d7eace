/*
 * Shows one mail's text and attachments and lets the player claim attachments not yet claimed.
 * Awake caches the child containers and binds the close button. initById then reads the mail from
 * GsGameData.mailData, picks one of two layouts depending on whether attach is empty, and parses
 * the attach string into icons under itemList or attachList. Claiming sends a request through
 * gamenet. The claim button is hidden only later, when MailListPanel.getAttachById forwards the
 * server's reply to onRecvGetAttach with the same id.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

/// <summary>
/// 邮件内容面板
/// </summary>
public class MailInfoPanel:GsUIForm
{

    /// <summary>
    /// Id of the mail on screen, set by initById and compared in onRecvGetAttach so that a reply
    /// for another mail leaves the button alone.
    /// </summary>
    private int _mailId;

    /// <summary>
    /// Indexed by createAttachItem with 0 for "s", 1 for "a" and 2 for "w" entries, so it needs at
    /// least three sprites in that order.
    /// </summary>
    public Sprite[] attachIcons;
    private Button btnClose;
    private Transform itemListPabel;
    private Transform attachListPanel;
    private Text textFile;


    private void Awake()
    {
        // myParentPanel must be set before the Find calls below and before initById, which
        // resolves every child path against it.
        myParentPanel = this.transform;

        itemListPabel = myParentPanel.Find("itemList/content");
        attachListPanel = myParentPanel.Find("attachList/content");

        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();

        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
    }

    public void initById(int mailId)
    {

        _mailId = mailId;

        //默认隐藏
        myParentPanel.Find("btn").gameObject.SetActive(false);

        // An id that is not in mailData leaves the panel with the claim button hidden and no text
        // set.
        if (Singleton<GsGameData>.Instance.mailData.ContainsKey(mailId))
        {
            zMail mailInfo = Singleton<GsGameData>.Instance.mailData[mailId];
            if (mailInfo.attach == string.Empty)
            {                               //没有附件
                myParentPanel.Find("mailInfo0").gameObject.SetActive(true);
                myParentPanel.Find("mailInfo1").gameObject.SetActive(false);
                textFile = myParentPanel.Find("mailInfo0/Text").GetComponent<Text>();
            }
            else
            {
                //有附件
                myParentPanel.Find("mailInfo0").gameObject.SetActive(false);
                myParentPanel.Find("mailInfo1").gameObject.SetActive(true);
                textFile = myParentPanel.Find("mailInfo1/Text").GetComponent<Text>();

                // hasget 0 means not yet claimed; any other value keeps the button hidden by the
                // step above.
                if (mailInfo.hasget == 0)
                {
                    //未领取 显示按钮
                    myParentPanel.Find("btn").gameObject.SetActive(true);
                    Button btnGet = myParentPanel.Find("btn").GetComponent<Button>();
                    EventTriggerListener.Get(btnGet.gameObject).onClick = onGetAttach;
                }

                //解析附件

                string[] attachArray = mailInfo.attach.Split(',');
                // Each comma-separated entry is "type:value". For example, "p:1001_5,a:300" gives
                // a prop icon for id 1001 with count "5" and a counter row showing "x 300".
                // Entries are appended without clearing earlier children of the two lists.
                foreach (string att in attachArray)
                {
                    // Empty entries, such as the one after a trailing comma, are skipped.
                    if (att != string.Empty)
                    {
                        string[] strs = att.Split(':');
                        switch (strs[0])
                        {
			case "p":
                                var idinfo = strs[1].Split('_');
                                // Ids missing from the config map are skipped silently; a
                                // non-numeric id makes int.Parse throw.
                                if (Singleton<GsGameData>.Instance.propCfgMap.ContainsKey(int.Parse(idinfo[0])))
                                {
                                    zProp item = Singleton<GsGameData>.Instance.propCfgMap[int.Parse(idinfo[0])];
                                    createItem(GsGameItem.ICON_TYPE.EQUIP, item.icon, item.quality_id, idinfo[1]);
                                }
                                break;
                            case "e":
                                var idinfo1 = strs[1].Split('_');
                                if (Singleton<GsGameData>.Instance.equipCfgMap.ContainsKey(int.Parse(idinfo1[0])))
                                {
                                    zEquipmentCfg equip = Singleton<GsGameData>.Instance.equipCfgMap[int.Parse(idinfo1[0])];
                                    createItem(GsGameItem.ICON_TYPE.EQUIP, equip.icon, equip.quality_id, idinfo1[1]);
                                }
                                break;
                            case "a":
                                createAttachItem(1, strs[1]);
                                break;
                            case "s":
                                createAttachItem(0, strs[1]);
                                break;
                            case "w":
                                createAttachItem(2, strs[1]);
                                break;
                            // Unknown type letters produce nothing.
                            default:
                                break;
                        }
                    }
                }

            }
            // textFile was bound to the Text of whichever layout was activated above.
            textFile.text = mailInfo.msg;
        }
    }

    /// <summary>
    ///领取附件成功的返回 
    /// </summary>
    /// <param name="mailId"></param>
    public void onRecvGetAttach(int mailId)
    {

        if (mailId == _mailId)
        {
            Button btnGet = myParentPanel.Find("btn").GetComponent<Button>();
            btnGet.gameObject.SetActive(false);
        }

    }

    private GameObject createAttachItem(int type, string num)
    {
        // Parented with worldPositionStays false so the row takes the list's layout; num is shown
        // exactly as given, after "x ".
        GameObject itemobj = Instantiate(Resources.Load("Prefabs/Mail/lab_num")) as GameObject;
        itemobj.transform.SetParent(attachListPanel, false);
        itemobj.transform.Find("text").GetComponent<Text>().text = "x " + num;
        Image icon = itemobj.transform.Find("Image").GetComponent<Image>();

        // SetNativeSize resizes the image to the sprite's own pixel size, so icons of different
        // sizes keep their proportions.
        icon.sprite = attachIcons[type];
        icon.SetNativeSize();

        return itemobj;
    }

    private GameObject createItem(GsGameItem.ICON_TYPE tp, string icon, int rare, string num)
    {
        GameObject itemobj = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        itemobj.transform.SetParent(itemListPabel, false);
        GsGameItem compo = itemobj.GetComponent<GsGameItem>();
        // The count stays the string parsed from the attach entry.
        compo.OnInit(tp, string.Empty, icon, rare, 0, GsGameItem.BOX_TYPE.BOX, num,false);
        return itemobj;
    }


    /// <summary>
    /// 领取附件
    /// </summary>
    /// <param name="go"></param>
    public void onGetAttach(GameObject go)
    {
        //向服务器发送领取附件的协议
        Debuger.Log("MailInfoPanel onGetAttach");
        // Only sends the request; nothing changes on screen until the reply reaches
        // onRecvGetAttach.
        Singleton<GsGameData>.Instance.gamenet.sendGetMailAttach(_mailId);



    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
