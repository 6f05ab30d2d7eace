/*
 * One recharge option in a shop list, filled from a zPayItemCfg. It shows the price, currency
 * amount and a background, and on click asks the Android activity to start a payment.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Game.Framework;

public class RechargeCell : MonoBehaviour {
    /// <summary>
    /// Indexed by cfg.icon - 1, so icon 1 uses the first sprite.
    /// </summary>
    public Sprite[] bgSprites;
    private Text price;

    private Text acer;

    private Image bg;

    private zPayItemCfg _cfg;

    void Awake()
    {
        price = transform.Find("price").GetComponent<Text>();

        acer = transform.Find("acer").GetComponent<Text>();

        bg = transform.Find("Image").GetComponent<Image>();
    }

    public void initByCfg(zPayItemCfg cfg)
    {
        _cfg = cfg;

        // Code 10000 shows a cell with no price or amount text.
        if(cfg.code!=10000){
            price.text = ":" + cfg.amount;

            acer.text = cfg.acer.ToString();
        }else{
            price.text = string.Empty;

            acer.text = string.Empty;
        }

        bg.sprite = bgSprites[cfg.icon-1];
        EventTriggerListener.Get(this.gameObject).onClick = onRechagre;
    }

    /// <summary>
    /// 充值操作
    /// </summary>
    /// <param name="go"></param>
    public void onRechagre(GameObject go){
        // Uses Unity's Android bridge to reach the current activity, so this only works in an
        // Android build.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
        string gameCode = _cfg.code.ToString();
        string payamount = _cfg.amount.ToString();
        string gameUser = Singleton<GsGameData>.Instance.useraccount.userName;
        string index = "元宝";
        // Calls startPayActivity on the activity with a fixed first argument, the amount, "s1",
        // the user name, the currency label and the item code.
        jo.Call("startPayActivity", "FENDETIA", payamount, "s1", gameUser, index, gameCode);  

    }
}
