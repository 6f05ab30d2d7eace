/*
 * Runs the main home screen: fills the top bar from GsGameData.GameProperty, wires the scroll
 * area's buttons to open sub-forms under the bottom canvas, and snaps the horizontally scrolled
 * content to fixed stops after a drag. Awake looks up every child by path and registers the click
 * and press handlers. Start then runs OnInitData, which reads the fields Awake filled, and sends a
 * new-message request. Each click handler that opens a sub-form stores it in the single otherObj
 * slot, destroying the form held there first. The red-dot "new" markers are refreshed from
 * GsGameData's NewMessageFlag and newMileGroupId by the public update methods.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using DG.Tweening;
using DG.Tweening.Core;
using LitJson;

public class MainPage : GsUIForm
{
    Text playerText;
    Transform headPanel;
    /// <summary>
    /// Public copy of the scroll content's local x, rewritten every frame by Update.
    /// </summary>
    public float x;

    Text goldText;
    Text sliverText;
    Text combatText;
    public Text vipLvText;
    Text playerNameText;
    Image zhifu_img;
    public GameObject headobj, selectObj;

    Transform contentPanel;
    RectTransform scrollContent;
    Transform bottomPanel;
    Button btnActive;
    Button btnSkillful;
    Button btnRank;
    Button btnRecharge;
    Button btnWulin;
    Button btnPvp;
    Button btnFriend;
    Button btnMail;
    Button btnjiuguan;
    Button btnSys;
    /// <summary>
    /// Holds the sub-form opened by the latest click handler; each such handler destroys the form
    /// held here before storing the new one.
    /// </summary>
    GameObject otherObj;
    Sprite[] formRes;

    #region
    public Image VipImage;
    /// <summary>
    /// Indexed by getVIPSpriteIdx, so it needs four entries for a vip of 10 to resolve.
    /// </summary>
    public Sprite[] vipSpr;


    #endregion


    void Start()
    {
        OnInitData();
        Singleton<GsGameData>.Instance.gamenet.sendNewMessage();
    }

    /// <summary>
    /// Buckets a vip level into a sprite index: 10 gives 3, 7 to 9 give 2, 4 to 6 give 1, anything
    /// lower gives 0. A value above 10, such as 11, falls into the &gt;= 7 branch and gives 2.
    /// </summary>
    private int getVIPSpriteIdx(int vip)
    {
        if (vip == 10)
        {
            return 3;
        }
        else if (vip >= 7)
        {
            return 2;
        }
        else if (vip >= 4)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Called from Start, after Awake has set every Text, headPanel and VipImage reference used
    /// here; running it earlier would dereference null fields.
    /// </summary>
    private void OnInitData()
    {
        SetGoldText();
        SetSliverText();
        int vip = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("vip");
        vipLvText.text = vip.ToString();
        int idx = getVIPSpriteIdx(vip);
        VipImage.sprite = vipSpr[idx];
        headobj = Instantiate(Resources.Load("Prefabs/head")) as GameObject;
        //初始化头像信息
        headobj.GetComponent<sHeadIcon>().SetHeadImg(Singleton<GsGameData>.Instance.myHead, false);
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under headPanel.
        headobj.transform.SetParent(headPanel, false);
        playerNameText.text = Singleton<GsGameData>.Instance.GameProperty.GetStringValue("nickname");
        combatText.text = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("force").ToString();

        updateCharge();
    }

    /// <summary>
    /// Shows zhifu_img only while onetimeticketcode is exactly 0; any other value hides it.
    /// </summary>
    public void updateCharge()
    {
        if (Singleton<GsGameData>.Instance.GameProperty.GetIntValue("onetimeticketcode") == 0)
        {
            zhifu_img.gameObject.SetActive(true);
        }
        else
        {
            zhifu_img.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both this and updateNewMessageFlag set the same shouyeContainer/new marker, so whichever
    /// runs last decides its state.
    /// </summary>
    public void updateNewMail() 
    {
        Transform transform = myParentPanel.Find("shouyeContainer/new");
        transform.gameObject.SetActive(Singleton<GsGameData>.Instance.newMileGroupId.Count>0);
    }
    public void updateNewMessageFlag()
    {
        // Both dots are cleared first so that a flag which has dropped back to 0 hides its dot;
        // the checks below only ever turn them on.
        setButtonNew(btnFriend, false);
        setButtonNew(btnMail, false);
        Transform transform = myParentPanel.Find("shouyeContainer/new");
        transform.gameObject.SetActive(Singleton<GsGameData>.Instance.NewMessageFlag.GetIntValue("hasmilepost") == 1 );
       
        if (Singleton<GsGameData>.Instance.NewMessageFlag.GetIntValue("newMail") == 1) {
            setButtonNew(btnMail, true);
        }

        // Either a pending friend request or hasChivalrous lights the friend dot.
        if (Singleton<GsGameData>.Instance.NewMessageFlag.GetIntValue("friendforwait") == 1 || Singleton<GsGameData>.Instance.NewMessageFlag.GetIntValue("hasChivalrous") == 1) {
            setButtonNew(btnFriend, true);
        }

        // When the friends form is registered in UIFormMap, its own markers are refreshed as well.
        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("FriendsPanel"))
        {
            GameObject go = Singleton<UIManager>.Instance.UIFormMap["FriendsPanel"];
            go.GetComponent<FriendsPanel>().updateNew();
        }

    }
    /// <summary>
    /// A button without a "new" child is skipped without error.
    /// </summary>
    private void setButtonNew(Button btn, bool flag)
    {
        Transform img=btn.transform.Find("new");
        if(img)
        {
            img.gameObject.SetActive(flag);
        }
    }
    /// <summary>
    /// base.Awake runs first, then myParentPanel is set before every Find below uses it. Each path
    /// must match the prefab hierarchy; a missing child returns null and the chained GetComponent
    /// throws.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        myParentPanel = this.transform;
        zhifu_img = myParentPanel.Find("shouyeContainer/image").GetComponent<Image>();
        headPanel = myParentPanel.Find("shouyeContainer/top_panel/player/headPanel").transform;
        playerNameText = myParentPanel.Find("shouyeContainer/top_panel/PlayerName").GetComponent<Text>();
        goldText = myParentPanel.Find("shouyeContainer/top_panel/bg/goldText").GetComponent<Text>();
        sliverText = myParentPanel.Find("shouyeContainer/top_panel/bg/sliverText").GetComponent<Text>();
        combatText = myParentPanel.Find("shouyeContainer/top_panel/player/combatText").GetComponent<Text>();
        vipLvText = myParentPanel.Find("shouyeContainer/top_panel/player/vipText").GetComponent<Text>();
        playerText = myParentPanel.Find("shouyeContainer/top_panel/PlayerName").GetComponent<Text>();
        // Found by global name, so bottomCanvas must already exist in the scene; every sub-form is
        // created under it.
        bottomPanel = GameObject.Find("bottomCanvas").transform;
        contentPanel = myParentPanel.Find("shouyeContainer/scrollView");
        scrollContent = myParentPanel.Find("shouyeContainer/scrollView/content").GetComponent<RectTransform>();
        btnActive = contentPanel.Find("btn_active").GetComponent<Button>();
        // Buttons under content/ move with the snapping scroll, while the others sit directly in
        // scrollView.
        btnSkillful = contentPanel.Find("content/btn_skillful").GetComponent<Button>();
        btnRank = contentPanel.Find("btn_rank").GetComponent<Button>();
        btnRecharge = contentPanel.Find("btn_recharge").GetComponent<Button>();
        btnWulin = contentPanel.Find("content/btn_wulin").GetComponent<Button>();
        btnPvp = contentPanel.Find("content/btn_pvp").GetComponent<Button>();
        btnFriend = contentPanel.Find("content/btn_friend").GetComponent<Button>();
        btnMail = contentPanel.Find("btn_mail").GetComponent<Button>();
        btnjiuguan = contentPanel.Find("content/btn_jiuguan").GetComponent<Button>();
       
        btnSys = myParentPanel.Find("shouyeContainer/top_panel/bg/Image").GetComponent<Button>();

        Singleton<GsGameData>.Instance.gamenet.InitBottomCanvas();
        

        EventTriggerListener.Get(btnActive.gameObject).onClick = OnClickActive;
        EventTriggerListener.Get(btnRank.gameObject).onClick = OnClickRank;
        EventTriggerListener.Get(zhifu_img.gameObject).onClick = OnClickRecharge;
        EventTriggerListener.Get(btnRecharge.gameObject).onClick = OnClickRecharge;
        EventTriggerListener.Get(btnWulin.gameObject).onClick = OnClickWulin;
        // Each button given onDown/onUp also needs an img1 child, which OnClickDown and OnClickUp
        // toggle as a pressed highlight.
        EventTriggerListener.Get(btnWulin.gameObject).onDown = OnClickDown;
        EventTriggerListener.Get(btnWulin.gameObject).onUp = OnClickUp;
        EventTriggerListener.Get(btnPvp.gameObject).onClick = OnClickPvp;
        EventTriggerListener.Get(btnPvp.gameObject).onDown = OnClickDown;
        EventTriggerListener.Get(btnPvp.gameObject).onUp = OnClickUp;
        EventTriggerListener.Get(btnFriend.gameObject).onClick = OnClickFriend;
        EventTriggerListener.Get(btnFriend.gameObject).onDown = OnClickDown;
        EventTriggerListener.Get(btnFriend.gameObject).onUp = OnClickUp;
        EventTriggerListener.Get(btnMail.gameObject).onClick = OnClickMail;
        EventTriggerListener.Get(btnjiuguan.gameObject).onClick = OnClickJiuguan;
        EventTriggerListener.Get(btnjiuguan.gameObject).onDown = OnClickDown;
        EventTriggerListener.Get(btnjiuguan.gameObject).onUp = OnClickUp;
        EventTriggerListener.Get(btnSys.gameObject).onClick = OnClickSys;
        EventTriggerListener.Get(btnSkillful.gameObject).onClick = OnSkillful;
        EventTriggerListener.Get(btnSkillful.gameObject).onDown = OnClickDown;
        EventTriggerListener.Get(btnSkillful.gameObject).onUp = OnClickUp;
        // The drag-end handler is attached to scrollView itself, while the object it moves is
        // scrollContent.
        EventTriggerListener.Get(contentPanel.gameObject).onEndDrag = OnEndDrag;
    }
       


    public void OnClickSys(GameObject go)
    {
        if (otherObj)
        {
            Destroy(otherObj);
            otherObj = null;
        }
        otherObj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "SystemSet", "Prefabs/SystemSet");
    }


    public void OnClickMail(GameObject go) {
        if (otherObj) {
            Destroy(otherObj);
            otherObj = null;
        }
        otherObj=Singleton<UIManager>.Instance.CreateForm(bottomPanel, "MailPanel", "Prefabs/Mail/MailPanel");
        // Clears the newMail flag and hides the clicked button's "new" child, which must exist
        // here, before requesting the first mail list page.
        Singleton<GsGameData>.Instance.NewMessageFlag.SetIntValue("newMail", 0);
        Transform img = go.transform.Find("new");
        img.gameObject.SetActive(false);
        Singleton<GsGameData>.Instance.gamenet.sendMaillist(0);
    }
    public void OnClickFriend(GameObject go) {
        if (otherObj) {
            Destroy(otherObj);
            otherObj = null;
        }

        otherObj=Singleton<UIManager>.Instance.CreateForm(bottomPanel, "FriendsPanel", "Prefabs/Friends/FriendPanel");
        // With cached friends the new form is filled at once; otherwise a list request is sent.
        // updateNew runs in both cases.
        if (Singleton<GsGameData>.Instance.friendMap.Count > 0)
        {
            otherObj.GetComponent<FriendsPanel>().onRecvMyFriends();
        }
        else
        {
            //发送好友列表请求
            Singleton<GsGameData>.Instance.gamenet.sendMyFriendlist();
        }
        otherObj.GetComponent<FriendsPanel>().updateNew();
    }
    public void onRecvMyFriends() {
        // Creates the friends form into a local variable, so the otherObj slot is not changed.
        GameObject otherObj;
        otherObj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "FriendsPanel", "Prefabs/Friends/FriendPanel");
    }
    public void OnClickPvp(GameObject go)
    {
        if (otherObj)
        {
            Destroy(otherObj);
            otherObj = null;
        }
        otherObj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "DuelGround", "Prefabs/DuelGround/DuelGround");
        Singleton<GsGameData>.Instance.gamenet.SendGetPkList();
    }
    public void OnClickWulin(GameObject go)
    {
        // Only shows a message; otherObj is left untouched, so an open sub-form stays up.
        Singleton<UIManager>.Instance.ShowMessage("未开放");
    }
    public void OnClickRecharge(GameObject go)
    {
        if (otherObj)
        {
            Destroy(otherObj);
            otherObj = null;
        }
        otherObj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "RechargePanel", "Prefabs/Recharge/Recharge");
       
        // An empty payItemList triggers a request instead of filling the form; with items cached,
        // setupRecharge runs immediately.
        if(Singleton<GsGameData>.Instance.payItemList.Count<1)
        {
            Singleton<GsGameData>.Instance.gamenet.sendGetpayitem();
        }
        else
        {
            RechargePanel recPanel=otherObj.GetComponent<RechargePanel>();
            recPanel.setupRecharge();
        }
    }
    public void OnClickRank(GameObject go)
    {
        Singleton<UIManager>.Instance.ShowMessage("未开放");
    }
    public void OnClickActive(GameObject go)
    {
        if (otherObj)
        {
            Destroy(otherObj);
            otherObj = null;
        }
        otherObj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "ActivityPanel", "Prefabs/Activity/ActivityPanel");
    }
    public void OnClickJiuguan(GameObject go)
    {
        if (otherObj)
        {
            Destroy(otherObj);
            otherObj = null;
        }
        otherObj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "jiuguan_panel", "Prefabs/JiuGuan/jiuguan_panel");
    }
    public void OnSkillful(GameObject go)
    {
        if(otherObj)
        {
            Destroy(otherObj);
            otherObj = null;
        }
        otherObj = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "ArtisanPanel", "Prefabs/qiaojiang/Artisan_panel");
    }
    /// <summary>
    /// Pairs with OnClickUp; both require an img1 child on the pressed object.
    /// </summary>
    public void OnClickDown(GameObject go)
    {
        Transform img=go.transform.Find("img1");
        img.gameObject.SetActive(true);
    }

    public void OnClickUp(GameObject go)
    {
        Transform img = go.transform.Find("img1");
        img.gameObject.SetActive(false);
    }

    public void SetGoldText()
    {
        int gold = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("acer");
        goldText.text = gold.ToString();
    }
    public void SetSliverText()
    {
        int sliver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
        sliverText.text = sliver.ToString();
    }


    public void OnEndDrag(GameObject go)
    {
        // Snaps to the nearest of three stops. For x = -700 the distances are 160, 196 and 554, so
        // the content moves to -540 over 0.2 seconds.
        float posX = GetClosestPoint(scrollContent.localPosition.x, new float[] { -540.00f, -896.00f, -1254.00f });
        Debuger.Log(posX);
        // The two-argument Vector3 sets z to 0.
        scrollContent.DOLocalMove(new Vector3(posX, scrollContent.localPosition.y), 0.2f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Compares magnitudes, not signed values, so +700 snaps to -540 just like -700. The strict
    /// &lt; keeps the earlier point on a tie: -718 is 178 from both -540 and -896 and returns -540.
    /// Requires at least one compare point.
    /// </summary>
    public float GetClosestPoint(float point, float[] comparePoints)
    {
        float closestPoint = comparePoints[0];
        float distance = Mathf.Abs(Mathf.Abs(comparePoints[0]) - Mathf.Abs(point));
        for (int i = 1; i < comparePoints.Length; i++)
        {
            if (Mathf.Abs(Mathf.Abs(comparePoints[i]) - Mathf.Abs(point)) < distance)
            {
                distance = Mathf.Abs(Mathf.Abs(comparePoints[i]) - Mathf.Abs(point));
                closestPoint = comparePoints[i];
            }
        }
        return closestPoint;
    }

    void Update()
    {
        // Mirrors the content's x into the public field every frame.
        x = scrollContent.localPosition.x;
    }

    public override void OnDestory()
    {
        // Releases assets no longer referenced once the form is torn down; base.OnDestory is not
        // called.
        Resources.UnloadUnusedAssets();
    }
}
