/*
 * Shows a popup for one held item, taking it from GsGameData.Instance.propList by index and its
 * static data from propCfgMap by the item's code. Awake finds the child widgets by path and binds
 * the buttons. Init must run next, because it stores the item that OnChange caps typed counts
 * against. The plus and minus buttons keep the count between 1 and the stack size. Selling and
 * using both send the typed count through SendSellProp with a different last argument. Each then
 * plays a sound through the warehouse panel's audio source when that panel is registered, and
 * destroys the popup.
 */
using System;
using System.Text.RegularExpressions;
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

public class PropInfo : MonoBehaviour
{
    private Transform bottomPanel;
    private Transform cangkuPanel;
    private Transform parentPanel;
    private Text description; //描述
    private Text effect;   //效果
    private Text propname; //名字

    private Button btnSell;
    private Button btnClose;

    private Transform itemPanel;

    private Button btnMax; //最大
    private Button btnMin; //最小
    private InputField select_num; //选择购买数量

    private Button btnuse;

    private Text price;

    /// <summary>
    /// Entry read from propList in Init; OnChange caps typed counts at its num.
    /// </summary>
    private uProp prop;

    /// <summary>
    /// Index into propList. Sell, use and the plus button read the list again at this index when
    /// clicked, instead of using prop.
    /// </summary>
    public int currentindex;

    void Awake()
    {
        // GameObject.Find only returns active objects, so bottomCanvas and cangku_panel must be
        // active when this popup wakes.
        bottomPanel= GameObject.Find("bottomCanvas").transform;
        parentPanel = transform.Find("info_panel");
        btnMax = parentPanel.Find("select_num/btn_max").GetComponent<Button>();
        btnMin = parentPanel.Find("select_num/btn_min").GetComponent<Button>();
        select_num = parentPanel.Find("select_num").GetComponent<InputField>();
        btnSell = parentPanel.Find("btnSell").GetComponent<Button>();
        btnuse = parentPanel.Find("btnUse").GetComponent<Button>();
        description = parentPanel.Find("description").GetComponent<Text>();
        effect = parentPanel.Find("effect").GetComponent<Text>();
        propname = parentPanel.Find("itemName").GetComponent<Text>();
        itemPanel = parentPanel.Find("itemPanel");
        price = parentPanel.Find("price/Text").GetComponent<Text>();
        cangkuPanel = GameObject.Find("cangku_panel").transform;
        btnClose = transform.Find("btnClose").GetComponent<Button>();
        // The listener ignores the new text, and OnChange reads the box itself. A write inside
        // OnChange fires it again: with 5 held, typing 9 writes 5, and the second pass sees 5 and
        // stops.
        select_num.onValueChange.AddListener((string b) => { OnChange(); });
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClickCancel;
        EventTriggerListener.Get(btnSell.gameObject).onClick = OnClickSell;
        EventTriggerListener.Get(btnMax.gameObject).onClick = OnClickAdd;
        EventTriggerListener.Get(btnMin.gameObject).onClick = OnClickSubtract;
        EventTriggerListener.Get(btnuse.gameObject).onClick = OnClickUse;

    }

    void OnChange()
    {
        // Only digit-only text is clamped. Empty or non-digit text just shows a message and stays
        // in the box.
        Regex r = new Regex(@"^\d+$");
        if (r.IsMatch(select_num.text))
        {
            // Caps the typed count at the stack size. With 5 held, typing 9 (or a number too long
            // for an int) turns into 5. Zero passes through unchanged.
            int num;
            if (!int.TryParse(select_num.text, out num) || num > prop.num)
            {
                select_num.text = prop.num.ToString();
            }
        }
        else
        {
            UIManager.Instance.TestShowMessage(transform, "请输入数字");
        }
        
    }

    public void Init(int index)
    {
        currentindex = index;
        // prop is set before select_num.text is written below, because that write fires OnChange,
        // which reads prop.num.
        prop = GsGameData.Instance.propList[index];
        zProp resInfo = GsGameData.Instance.propCfgMap[prop.code];
        // quality_id is treated as 1-based, so quality 3 takes GAME_COLOR[2]. The name is wrapped
        // in a rich text color tag.
        propname.text = "<color=" + Config.Instance.GAME_COLOR[resInfo.quality_id - 1] + ">" + resInfo.name + "</color>";
        description.text = resInfo.desc;
        effect.text = "效果:"+resInfo.effect;
        select_num.text = "1";
        price.text = "价格:" + resInfo.sellprice;
        // The icon prefab is added only when its icon is present in iconMap; otherwise itemPanel
        // stays empty. SetParent with false keeps the prefab's local layout rather than its world
        // position.
        if (GsResourceManager.Instance.iconMap.ContainsKey(resInfo.icon))
        {
            GameObject itemgo = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
            itemgo.transform.SetParent(itemPanel, false);
            GsGameItem gsGameItem = itemgo.GetComponent<GsGameItem>();
            gsGameItem.OnInit(GsGameItem.ICON_TYPE.ITEM, string.Empty, resInfo.icon, resInfo.quality_id, 0,
                GsGameItem.BOX_TYPE.BOX, string.Empty);
        }

        //药品或者消息道具,增加使用按钮
        if (resInfo.type ==6 || resInfo.name.Contains("侠义令"))
        {
            btnuse.gameObject.SetActive(true);
        }
        else
        {
            btnuse.gameObject.SetActive(false);
        }
    }




    public void OnClickSell(GameObject go)
    {
        int num;
        // A count that does not parse shows a message and leaves the popup open.
        if (!int.TryParse(select_num.text, out num))
        {
            UIManager.Instance.TestShowMessage(transform, "请输入数字");
            return;
        }
        uProp prop = GsGameData.Instance.propList[currentindex];
       
        // The last argument separates the two requests: 2 here for selling, 1 in OnClickUse.
        GsGameData.Instance.gamenet.SendSellProp(prop.code, num, 2);   
        // The request is sent whether or not the warehouse panel is in UIFormMap; only the sound
        // needs that panel's audio source.
        if (UIManager.Instance.UIFormMap.ContainsKey("cangku_panel"))
        {
            PlayerStorage pStorage = UIManager.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
            SoundManager.Instance.playAudio(pStorage.audioSource, "get_silver");
        }
        // The popup is destroyed as soon as the request call returns.
        OnClickCancel();
    }



    public void OnClickUse(GameObject go)
    {
        int num;
        if (!int.TryParse(select_num.text, out num))
        {
            UIManager.Instance.TestShowMessage(transform, "请输入数字");
            return;
        }
        uProp prop = GsGameData.Instance.propList[currentindex];
        int index = GsGameData.Instance.propCfgMap[prop.code].property;
        GsGameData.Instance.gamenet.SendSellProp(prop.code, num, 1);
        //音效
        if (UIManager.Instance.UIFormMap.ContainsKey("cangku_panel"))
        {
            PlayerStorage pStorage = UIManager.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
            // Type 6 items play get_prop. Any other used item, such as one given the use button by
            // its name, plays num_up.
            if (prop.type == 6)
            {
                SoundManager.Instance.playAudio(pStorage.audioSource, "get_prop");
            }
            else
            {
                SoundManager.Instance.playAudio(pStorage.audioSource, "num_up");
            }
        }

        OnClickCancel();
    }

    /// <summary>
    /// go defaults to null so the method works both as a click handler and as a plain call after
    /// selling or using.
    /// </summary>
    public  void OnClickCancel(GameObject go = null)
    {
        Destroy(gameObject);
    }


    //减
    public void OnClickSubtract(GameObject go)
    {
        int currentNum;
        int.TryParse(select_num.text, out currentNum);
        // Keeps the count at least 1. A count of 1 or less, or one that is not a number, is reset
        // to 1.
        if (currentNum > 1)
        {
            select_num.text = (currentNum - 1).ToString();
        }
        else
        {
            select_num.text = "1";
        }

    }

    //加
    public void OnClickAdd(GameObject go)
    {

        int currnetNum;
        int.TryParse(select_num.text, out currnetNum);
        uProp prop = GsGameData.Instance.propList[currentindex];
        // Keeps the count at most the stack size. A count already above it is pulled back to
        // prop.num; one that is not a number becomes 1.
        if (currnetNum < prop.num)
        {
            select_num.text = (currnetNum + 1).ToString();
        }
        else
        {
            select_num.text = prop.num.ToString();
        }

    }


    /// <summary>
    /// Start and Update do nothing; all setup happens in Awake and Init.
    /// </summary>
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
