/*
 * Confirmation dialog: onInit picks the kind of prompt, writes its text and stores the action to
 * run, and the buttons then either run that action or just destroy the dialog. If the tips toggle
 * is on at confirm, the Config flag for that kind is cleared before the action runs. For selling
 * or dismantling, a sound also plays on the storage form when it is open. Every button destroys
 * the dialog's own GameObject, so each instance serves a single answer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class TipsPanel : MonoBehaviour
{

    private Transform parentPanel;
    private Transform toggle;
    private Text title;
    public enum TipPanel
    { Sell, Resolve, CostSilver, CostAcer, DelMember,JiuGuan};
    private TipPanel type;



    private Button btnConfirm;
    private Button btnCancel;
    private Button btnClose;

    public delegate bool callBackFun(GameObject go);
    /// <summary>
    /// Only onInit sets this, so onInit must run before the confirm button is pressed.
    /// </summary>
    private TweenCallback callBackFunction;

    void Awake()
    {
        parentPanel = this.transform;
        toggle = parentPanel.Find("content/tips").transform;
        title = parentPanel.Find("content/title").GetComponent<Text>();
        btnClose = parentPanel.Find("btnClose").GetComponent<Button>();
        btnConfirm = parentPanel.Find("content/btnSave").GetComponent<Button>();
        btnCancel = parentPanel.Find("content/btnCancel").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClose);
        btnCancel.onClick.AddListener(OnCancel);
        btnConfirm.onClick.AddListener(OnConfirm);
    }

    /// <summary>
    /// num goes into the text of Sell, CostSilver, CostAcer and JiuGuan, and str only into
    /// CostSilver; for example, onInit(TipPanel.Sell, cb, 500) puts 500 into the sell question. A
    /// value outside the enum only logs, which leaves the old type and title in place.
    /// </summary>
    public void onInit(TipPanel type, TweenCallback myComplete, int num = 0, string str = "")
    {
        callBackFunction = myComplete;
        switch (type)
        {
            case TipPanel.Sell:
                this.type = TipPanel.Sell;
                title.text = "确定卖出物品,获得" + num + "银两?";
                break;
            case TipPanel.Resolve:
                this.type = TipPanel.Resolve;
                title.text = "确定分解装备,获得材料?";
                break;
            case TipPanel.CostSilver:
                this.type = TipPanel.CostSilver;
                title.text = "你将花费" + num + "银两" + str + ",是否继续?";
                break;
            case TipPanel.CostAcer:
                this.type = TipPanel.CostAcer;
                title.text = "你将花费" + num + "元宝,是否继续?";
                break;
            case TipPanel.DelMember:
                this.type = TipPanel.DelMember;
                title.text = "归隐成员，成员将永久消失，是否继续?";
                break;
            case TipPanel.JiuGuan:
                this.type = TipPanel.JiuGuan;
                title.text = "是否花费" + num + "元宝进行刷新?";
                break;
            default:
                Debuger.Log("传参错误");
                break;
        }
    }


    void OnConfirm()
    {
        // The tips toggle is read at confirm time, not in onInit, so its state at the moment of
        // the click decides whether the Config flag is cleared.
        Toggle tog = toggle.GetComponent<Toggle>();
        if (tog.isOn)
        {
            switch (this.type)
            {
                case TipPanel.Sell:
                    Singleton<Config>.Instance.Tips_Sell = false;
                    // The sound plays through the storage form's AudioSource, and only when that
                    // form is in UIFormMap; otherwise nothing is played.
                    if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("cangku_panel"))
                    {
                        PlayerStorage temp = Singleton<UIManager>.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
                        Singleton<SoundManager>.Instance.playAudio(temp.audioSource, "get_silver", 2, false);
                    }
                    break;
                case TipPanel.Resolve:
                    Singleton<Config>.Instance.Tips_Resolve = false;
                    if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("cangku_panel"))
                    {
                        PlayerStorage temp = Singleton<UIManager>.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
                        Singleton<SoundManager>.Instance.playAudio(temp.audioSource, "split_prop", 2, false);
                    }
                    break;
                case TipPanel.CostSilver:
                    Singleton<Config>.Instance.Tips_CostSilver = false;
                    break;
                case TipPanel.CostAcer:
                    Singleton<Config>.Instance.Tips_CostAcer = false;
                    break;
                case TipPanel.DelMember:
                    Singleton<Config>.Instance.Tips_DelMember = false;
                    break;
                case TipPanel.JiuGuan:
                    Singleton<Config>.Instance.Tips_JiuGuan = false;
                    break;
                default:
                    break;
            }
        }
        // The callback runs whether or not the toggle was on, and the dialog destroys itself after
        // it.
        callBackFunction();
        OnClose();
    }

    /// <summary>
    /// Close and cancel both destroy the dialog without running the callback.
    /// </summary>
    void OnClose()
    {
        Destroy(gameObject);
    }

    void OnCancel()
    {
        Destroy(gameObject);
    }

}
