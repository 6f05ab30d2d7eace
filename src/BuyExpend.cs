/*
 * Dialog for buying expansion cards with yuanbao at a flat 10 per card. Awake wires the buttons
 * and the quantity field, Init sets the quantity to 1, and every quantity change rewrites the cost
 * line as quantity times 10. OK compares the player's acer value with that cost, then either sends
 * the purchase or shows a top-up message, and both paths destroy the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyExpend : MonoBehaviour {

    private Transform parentPanel;
    private Button btnAdd;
    private Button btnSubtract;
    private InputField buy_num;
    private Text tips;
    private Button btnOk;
    private Button btnCancel;
    private Button btnClose;
    void Start() 
    { 
    
    }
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
        EventTriggerListener.Get(btnAdd.gameObject).onClick = OnClickAdd;
        EventTriggerListener.Get(btnSubtract.gameObject).onClick = OnClickSubtract;
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClickCancel;
        EventTriggerListener.Get(btnCancel.gameObject).onClick = OnClickCancel;
        EventTriggerListener.Get(btnOk.gameObject).onClick = OnClickOk;
        this.buy_num.onValueChange.AddListener((b) =>
        {
            OnChange();
        });
    }
    /// <summary>
    /// BuyBox calls this right after instantiating the prefab, by which time Awake has found the
    /// widgets.
    /// </summary>
    public void Init() 
    {
        buy_num.text = "1";
        tips.text = "需要消耗10元宝";
    }
    /// <summary>
    /// 确定购买
    /// </summary>
    public void OnClickOk(GameObject go)
    {
        // int.Parse throws on an empty or non-numeric field, so OK depends on the text holding an
        // integer.
        int buyNum = int.Parse(buy_num.text);
        int b = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
        // The price is 10 per card, e.g. 3 cards need at least 30 acer.
        if ((b) >= buyNum*10)
        { 
            // Destroy is deferred to the end of the frame, so the purchase request below is still
            // sent.
            OnClickCancel();
            //发送购买
            Singleton<GsGameData>.Instance.gamenet.SendBuyExpendCard(buyNum);
        }
        else
        {
            OnClickCancel();
            Singleton<UIManager>.Instance.ShowMessage("元宝不足,请充值！");
        }
    }
    /// <summary>
    /// 取消购买
    /// </summary>
    public void OnClickCancel(GameObject go = null)
    {
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 输入框改变事件监听
    /// </summary>
    public void OnChange()
    {
        int num;
        if (!int.TryParse(buy_num.text, out num))
        {
            return;
        }
        tips.text = "需要消耗" + num*10 + "元宝";
    }
    /// <summary>
    /// 减少购买数量
    /// </summary>
    public void OnClickSubtract(GameObject go) 
    {
        // Like OK, the add and subtract buttons use int.Parse and throw if the field does not hold
        // an integer.
        int num = int.Parse(buy_num.text);
        if (num <= 1)
        {
            return;
        }
        else 
        {
            num--;
            buy_num.text = num.ToString();
        }
        tips.text = "需要消耗" + num*10 + "元宝";
    }
    /// <summary>
    /// 增加购买数量
    /// </summary>
    public void OnClickAdd(GameObject go) 
    {

        int num = int.Parse(buy_num.text);
        num++;
        buy_num.text = num.ToString();
        tips.text = "需要消耗" + num*10 + "元宝";
    }
    void Update()
    {
    }
}
