/*
 * Dialog that spends expansion cards to enlarge the equipment, skill or member storage by a chosen
 * number of steps. Awake finds the child widgets and wires the buttons and the input field. OnInit
 * must run next: it stores the target object, totals the cards held, reads the current storage
 * size and subscribes one of OnEquip, OnSkill or OnMember to the OK event. Add, subtract and
 * typing all recompute the card cost through GetExpandNum, which sums per-step costs from the
 * expand config. On OK the subscribed handler either sends the purchase or, when cards are short,
 * opens the card-buying dialog, and both paths destroy this box.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

public class BuyBox : MonoBehaviour {
    /// <summary>
    /// Which storage the box expands; OnInit uses it to pick the description, the storage-size key
    /// and the OK handler.
    /// </summary>
    public enum BoxType
    {
        EQUIP,//装备
        SKILL,//武学
        MEMBER//成员
    }
    private Transform parentPanel;
    private Button btnAdd;
    private Button btnSubtract;
    private InputField buy_num;
    private Text description;
    private Text tips;
    private Button btnOk;
    private Button btnCancel;
    private Button btnClose;
    /// <summary>
    /// Current storage size read in OnInit; GetExpandNum prices only the steps that come after it.
    /// </summary>
    private int cangkuNum;
    /// <summary>
    /// Cards held, summed in OnInit and compared with every computed cost to decide plain or red
    /// tip text and whether OK may send.
    /// </summary>
    private int count;
    /// <summary>
    /// Object passed to OnInit; its name, split on '_', supplies the storage type used when the
    /// quantity changes.
    /// </summary>
    private GameObject currentObj;
    void Start()
    {
        
    }
    /// <summary>
    /// Runs before OnInit can be called, so the widget references are ready; each path must match
    /// the prefab, or Find returns null and GetComponent throws.
    /// </summary>
    void Awake()
    {
        parentPanel = transform;
        btnAdd = parentPanel.Find("content/select_num/btnAdd").GetComponent<Button>();
        btnSubtract = parentPanel.Find("content/select_num/btnSubtract").GetComponent<Button>();
        btnOk = parentPanel.Find("content/btnOk").GetComponent<Button>();
        btnClose = parentPanel.Find("btnClose").GetComponent<Button>();
        btnCancel = parentPanel.Find("content/btnCancel").GetComponent<Button>();
        buy_num = parentPanel.Find("content/select_num/InputFile").GetComponent<InputField>();
        tips = parentPanel.Find("content/cp_text").GetComponent<Text>();
        description = parentPanel.Find("content/description").GetComponent<Text>();
        EventTriggerListener.Get(btnAdd.gameObject).onClick = OnClickAdd;
        EventTriggerListener.Get(btnSubtract.gameObject).onClick = OnClickSubtract;
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClickCancel;
        EventTriggerListener.Get(btnCancel.gameObject).onClick = OnClickCancel;
        EventTriggerListener.Get(btnOk.gameObject).onClick = OnClickOk;
        // Typing reprices the order live; assigning the field's text from code also fires this
        // listener.
        this.buy_num.onValueChange.AddListener((b) => {
            OnChange();
        });
    }
    public delegate void OnClickBuyOk(GameObject go);//点击确定购买
    public event OnClickBuyOk OnClickBuyOkEvent;
    public void OnInit(GameObject go, BoxType type)
    {
        // Assigned before buy_num.text is set below, because that assignment fires OnChange, which
        // reads currentObj's name.
        currentObj = go;
        // Adds the num of every propList entry whose code is 260122, so several stacks count
        // together.
        for (int i = 0; i < Singleton<GsGameData>.Instance.propList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.propList[i].code == 260122)
            {
                count += Singleton<GsGameData>.Instance.propList[i].num;
            }
        }
        switch (type)
        {
            case BoxType.EQUIP:
                description.text = "消耗扩展卡增加装备仓库容量";
                cangkuNum = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("equipmentNum");
                // Prices one step; when the held count is short the number is wrapped in a red
                // color tag, e.g. storage 10, row 11 costing 3 and 2 cards held shows a red 3.
                if (count >= GetExpandNum(cangkuNum, 1, "equip"))
                {
                    tips.text = "需要消耗" + GetExpandNum(cangkuNum, 1, "equip") + "张扩展卡";
                }
                else
                {
                    tips.text = "需要消耗<color=red>" + GetExpandNum(cangkuNum, 1, "equip") + "</color>张扩展卡";
                }
                buy_num.text = "1";
                // The handler subscribed here is what OnClickOk ends up running.
                OnClickBuyOkEvent += OnEquip;
                break;
            case BoxType.SKILL:
                description.text = "消耗扩展卡增加武学仓库容量";
                cangkuNum = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("wxNum");
                if (count >= GetExpandNum(cangkuNum, 1, "skill"))
                {
                    tips.text = "需要消耗" + GetExpandNum(cangkuNum, 1, "skill") + "张扩展卡";
                }
                else
                {
                    tips.text = "需要消耗<color=red>" + GetExpandNum(cangkuNum, 1, "skill") + "</color>张扩展卡";
                }
                buy_num.text = "1";
                OnClickBuyOkEvent += OnSkill;
                break;
            case BoxType.MEMBER:
                description.text = "消耗扩展卡增加成员仓库容量";
                cangkuNum = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("playerNum");
                if (count >= GetExpandNum(cangkuNum, 1, "member"))
                {
                    tips.text = "需要消耗" + GetExpandNum(cangkuNum, 1, "member") + "张扩展卡";
                }
                else
                {
                    tips.text = "需要消耗<color=red>" + GetExpandNum(cangkuNum, 1, "member") + "</color>张扩展卡";
                }
                buy_num.text = "1";
                OnClickBuyOkEvent += OnMember;
                break;
        }
    }
    /// <summary>
    /// 购买扩展装备仓库
    /// </summary>
    public void OnEquip(GameObject go)
    {
        int num;
        // An empty field, a non-number or a count below 1 is ignored, as the minus button does.
        if (!int.TryParse(buy_num.text, out num) || num < 1)
        {
            return;
        }
        string[] b = currentObj.name.Split('_');
        // Prices num steps past the current size, e.g. num 3 sums the equipment costs of rows
        // cangkuNum+1 to cangkuNum+3.
        int sum = GetExpandNum(cangkuNum, num, "equip");
        if (count >= sum)
        {
            // Enough cards: the count and the storage key go to the server and the box closes.
            Singleton<GsGameData>.Instance.gamenet.SendBuyPanel(num, "equipment");
            OnClickCancel();
        }
        else
        {
            // Destroy takes effect at the end of the frame, so the lines below still run and open
            // the card-buying dialog under bottomCanvas.
            OnClickCancel();
            //没有足够的扩展卡需要购买
            Transform cangku = GameObject.Find("bottomCanvas").transform;
            GameObject obj = Instantiate(Resources.Load("Prefabs/buyExpend")) as GameObject;
            obj.transform.SetParent(cangku, false);
            Singleton<UIManager>.Instance.TestShowMessage(obj.transform, "扩展卡不足,请购买");
            BuyExpend buyExpend = obj.GetComponent<BuyExpend>();
            buyExpend.Init();
        }
    }
    /// <summary>
    /// 购买扩展武学仓库
    /// </summary>
    public void OnSkill(GameObject go)
    {
        int num;
        // Same bounds as the equipment handler; only the config column and the server key differ.
        if (!int.TryParse(buy_num.text, out num) || num < 1)
        {
            return;
        }
        string[] b = currentObj.name.Split('_');
        int sum = GetExpandNum(cangkuNum, num, "skill");
        if (count >= sum)
        {
            Singleton<GsGameData>.Instance.gamenet.SendBuyPanel(num, "skill");
            OnClickCancel();
        }
        else
        {
            OnClickCancel();
            //没有足够的扩展卡需要购买
            Transform cangku = GameObject.Find("bottomCanvas").transform;
            GameObject obj = Instantiate(Resources.Load("Prefabs/buyExpend")) as GameObject;
            obj.transform.SetParent(cangku, false);
            Singleton<UIManager>.Instance.TestShowMessage(obj.transform, "扩展卡不足,请购买");
            BuyExpend buyExpend = obj.GetComponent<BuyExpend>();
            buyExpend.Init();
        }
    }
    /// <summary>
    /// 购买扩展成员仓库
    /// </summary>
    public void OnMember(GameObject go)
    {
        int num;
        if (!int.TryParse(buy_num.text, out num) || num < 1)
        {
            return;
        }
        string[] b = currentObj.name.Split('_');
        int sum = GetExpandNum(cangkuNum, num, "member");
        if (count >= sum)
        {
            Singleton<GsGameData>.Instance.gamenet.SendBuyPanel(num, "member");
            OnClickCancel();
        }
        else
        {
            OnClickCancel();
            //没有足够的扩展卡需要购买
            Transform cangku = GameObject.Find("bottomCanvas").transform;
            GameObject obj = Instantiate(Resources.Load("Prefabs/buyExpend")) as GameObject;
            obj.transform.SetParent(cangku, false);
            Singleton<UIManager>.Instance.TestShowMessage(obj.transform, "扩展卡不足,请购买");
            BuyExpend buyExpend = obj.GetComponent<BuyExpend>();
            buyExpend.Init();
        }
    }

    //根据需要购买的数量返回需要的扩展卡数量
    public int GetExpandNum(int No, int num, string type)
    {
        int res = 0;
        switch (type)
        {
            case "equip":
                for (int i = 1; i < num + 1; i++)
                {
                    res += Singleton<GsGameData>.Instance.expandCfgMap[No + i].equipmentnum;
                }
                return res;
            case "skill":
                for (int i = 1; i < num + 1; i++)
                {
                    res += Singleton<GsGameData>.Instance.expandCfgMap[No + i].skillnum;
                }
                return res;
            case "member":
                for (int i = 1; i < num + 1; i++)
                {
                    res += Singleton<GsGameData>.Instance.expandCfgMap[No + i].playernum;
                }
                return res;
            default:
                return 0;
        }
    }
    /// <summary>
    /// 确定购买
    /// </summary>
    public void OnClickOk(GameObject go)
    {
        // Runs whichever handler OnInit subscribed, so OnInit has to have run for the event to
        // have a handler.
        OnClickBuyOkEvent(go);
    }
    /// <summary>
    /// 取消购买
    /// </summary>
    public void OnClickCancel(GameObject go = null)
    {
        // The optional parameter lets this serve both as a button callback and as a direct call
        // from the handlers.
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 输入框改变事件监听
    /// </summary>
    public void OnChange()
    {
        int num;
        // Unparsable text, such as an empty field mid-typing, leaves the previous tip in place.
        if (!int.TryParse(buy_num.text, out num))
        {
            return;
        }

        // The second '_'-separated part of the target's name picks the config column, e.g. a name
        // like "x_skill" prices skill steps; the name needs at least one '_', and a part other
        // than equip, skill or member prices at 0.
        string[] s = currentObj.name.Split('_');
       
        if (count >= GetExpandNum(cangkuNum, num, s[1]))
        {
            tips.text = "需要消耗" + GetExpandNum(cangkuNum, num, s[1]) + "张扩展卡";
        }
        else
        {
            tips.text = "需要消耗<color=red>" + GetExpandNum(cangkuNum, num, s[1]) + "</color>张扩展卡";
        }
    }
    /// <summary>
    /// 减少购买数量
    /// </summary>
    public void OnClickSubtract(GameObject go) 
    {
        int num;
        // A failed parse leaves num at 0, which the check below rejects.
        int.TryParse(buy_num.text, out num);
        // Keeps the count at 1 or more; typed input can still go below, only the button is
        // bounded (OK ignores a count below 1).
        if (num <= 1)
        {
            return;
        }
        else 
        {
            num--;
            buy_num.text = num.ToString();
        }
        string[] s = currentObj.name.Split('_');
        if (count >= GetExpandNum(cangkuNum, num, s[1]))
        {
            tips.text = "需要消耗" + GetExpandNum(cangkuNum, num, s[1]) + "张扩展卡";
        }
        else
        {
            tips.text = "需要消耗<color=red>" + GetExpandNum(cangkuNum, num, s[1]) + "</color>张扩展卡";
        }
    }
    /// <summary>
    /// 增加购买数量
    /// </summary>
    public void OnClickAdd(GameObject go) 
    {

        int num;
        // A failed parse leaves num at 0, so Add on an empty or non-numeric field sets the count
        // to 1.
        int.TryParse(buy_num.text, out num);
        num++;
        buy_num.text = num.ToString();
        string[] s = currentObj.name.Split('_');
        if (count >= GetExpandNum(cangkuNum, num, s[1]))
        {
            tips.text = "需要消耗" + GetExpandNum(cangkuNum, num, s[1]) + "张扩展卡";
        }
        else
        {
            tips.text = "需要消耗<color=red>" + GetExpandNum(cangkuNum, num, s[1]) + "</color>张扩展卡";
        }
        
    }
    void Update()
    {
    }
}
