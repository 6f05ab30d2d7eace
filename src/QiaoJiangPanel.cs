/*
 * Drives a mould-based crafting panel: the player picks a mould from owned props, sees its
 * required materials, price and success rate, then starts a synthesis shown as a chain of DOTween
 * animations. The chain runs through tween completion callbacks, and the flags isOpen and
 * isSynthing decide the next step. Start opens the two bagua halves, and completeOpenBagua then
 * lets the player click the mould slot. Confirming a synthesis closes the halves, spins the outer
 * circle and sends the request to the server. The server callback reopens the halves, and
 * completeOpenBagua then shows success or failure and deducts silver. Spawned UI objects are
 * tracked in itemList (scroll list) and materialList (material slots plus preview icon), and are
 * destroyed through DestroyObject.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.Game.Framework;
using System.Collections.Generic;

public class QiaoJiangPanel : GsUIForm
{

    #region 成员变量

    private Transform parentPanel;

    private Button btnClose;

    private Button btnClosePanel;

    private Transform manufacturePanel;

    private Transform scrollViewPanel;

    private Transform scrollPanel;

    private Transform scrollViewContent;

    /// <summary>
    /// Eight slots found under outCircle as drag_1..drag_8. OnSetMaterials puts the material at
    /// index i into slot i.
    /// </summary>
    private Transform[] item_panels = new Transform[8];
    private RectTransform outCircle;

    private RectTransform midCircle;

    private RectTransform bagua1;
   
    private RectTransform bagua2;

    private Transform manuViewPanel;

    private Text manuPrice;

    private Text manuRate;

    private Button btnManu;

    private Transform modelPanelManu;

    private Transform modelViewPanel;

    /// <summary>
    /// Code of the selected mould, parsed from the clicked list item's name. It is the key into
    /// equisynCfgMap and also into propCfgMap.
    /// </summary>
    private int curModelCode;

    private List<GameObject> itemList;

    private List<GameObject> materialList;
    
    /// <summary>
    /// Starts true in OnSetMaterials and turns false if any material count is below the required
    /// amount. OnClickSynth refuses to synthesize while it is false.
    /// </summary>
    private bool canConfirm;
    
    /// <summary>
    /// Silver cost copied from the recipe by OnSetMedicinePrice. It is checked in OnClickSynth and
    /// subtracted in completeOpenBagua.
    /// </summary>
    private int synPrice;
    
    private Text preObjName;

    private Text preObjDesc;

    /// <summary>
    /// Glow image that fades in while the circle spins. It is kept at alpha 0 and inactive between
    /// syntheses.
    /// </summary>
    private Transform guang;

    /// <summary>
    /// Icon of the selected mould in the mould slot. On success it is turned into the product icon
    /// and animated away, and completeSynthFailure destroys it.
    /// </summary>
    private GameObject itemIcon;

    /// <summary>
    /// True while the bagua halves are apart. openOrCloseAnimation flips it when a tween starts,
    /// not when it ends.
    /// </summary>
    private bool isOpen;

    /// <summary>
    /// Set when a synthesis starts and cleared only in completeSynthFailure. It blocks repeat
    /// clicks and tells completeOpenBagua whether an opening ends a synthesis or is the first
    /// opening.
    /// </summary>
    private bool isSynthing;

    private AudioSource audioSource;
    #endregion

    #region 重写

    /// <summary>
    /// Resolves every child once by hierarchy path. If a node in the prefab is renamed, Find
    /// returns null and the chained GetComponent throws here.
    /// </summary>
    void Awake()
    {
        parentPanel = this.transform;
        audioSource = GetComponent<AudioSource>(); 
        manufacturePanel = parentPanel.Find("content_panel/panel/Manufacture");

        btnClose = manufacturePanel.Find("btnClose").GetComponent<Button>();

        scrollPanel = parentPanel.Find("content_panel/panel/scrollPanel");

        scrollViewPanel = scrollPanel.Find("scrollView");

        btnClosePanel = scrollPanel.Find("btnClose").GetComponent<Button>();

        scrollViewContent = scrollViewPanel.Find("content");

        outCircle = manufacturePanel.Find("outCircle").GetComponent<RectTransform>();

        midCircle = outCircle.Find("midCircle").GetComponent<RectTransform>(); 
         
        bagua1 = midCircle.transform.Find("bagua1").GetComponent<RectTransform>();

        bagua2 = midCircle.transform.Find("bagua2").GetComponent<RectTransform>();


        guang = outCircle.transform.Find("guang");

        for (int i = 0; i < item_panels.Length; i++)
        {
            item_panels[i] = outCircle.transform.Find("drag_" + (i + 1));
        }
        

        modelPanelManu = manufacturePanel.Find("mould_item");

        manuViewPanel = manufacturePanel.Find("preview");

        preObjName = manuViewPanel.Find("name").GetComponent<Text>();

        preObjDesc = manuViewPanel.Find("desc").GetComponent<Text>();

        manuPrice = manufacturePanel.Find("pricepanel/price").GetComponent<Text>();

        manuRate =  manufacturePanel.Find("pricepanel/rate").GetComponent<Text>();

        btnManu =  manufacturePanel.Find("btnManufacture").GetComponent<Button>();

        materialList = new List<GameObject>();

        itemList = new List<GameObject>();

        // onClick is assigned, not added, so each later assignment replaces the earlier handler.
        // OnComfirm relies on this when it rebinds btnClose.
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;

        EventTriggerListener.Get(btnManu.gameObject).onClick = OnClickSynth;

        
    }

    /// <summary>
    /// Asks the game network for props with argument 2, then starts the opening chain: midCircle
    /// rotation, then completeAngel, then openOrCloseAnimation.
    /// </summary>
    void Start()
    {
        Singleton<GsGameData>.Instance.gamenet.SendGetProp(2);
        angelTheBagua();
        // Makes the glow invisible at once (0.1 s fade, alpha ignoring time scale off) before any
        // synthesis.
        guang.GetComponent<Image>().CrossFadeAlpha(0, 0.1f, false);
    }

    #endregion

    #region 模具
    /// <summary>
    /// Replaces the crafting view with a scroll list of every owned prop whose config type is 2.
    /// Each entry gets a click that selects it as the mould.
    /// </summary>
    public void OnShowViewItem(GameObject go)
    {
        scrollPanel.gameObject.SetActive(true);
        manufacturePanel.gameObject.SetActive(false);

        for (int i = 0; i < Singleton<GsGameData>.Instance.propList.Count; i++)
        {
            int type = Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].type;
            if (type == 2)
            {
                GameObject model = Instantiate(Resources.Load("Prefabs/Cangku/Item")) as GameObject;
                model.transform.SetParent(scrollViewContent, false);
                // Encodes the prop code in the name, for example model_2005. OnComfirm splits on
                // '_' and parses index 1 to get 2005 back.
                model.gameObject.name = "model_" + Singleton<GsGameData>.Instance.propList[i].code;
                int quality = Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].quality_id;
                string icon = Singleton<GsGameData>.Instance.propCfgMap[Singleton<GsGameData>.Instance.propList[i].code].icon;

                Image icon_img = model.transform.Find("obj/icon").GetComponent<Image>();

                // The quality frame is set only when the icon sprite exists. For quality 3 the
                // frame key is rata_0003_0.
                if (Singleton<GsResourceManager>.Instance.iconMap.ContainsKey(icon))
                {
                    icon_img.sprite = Singleton<GsResourceManager>.Instance.iconMap[icon];
                    
                    icon_img.gameObject.SetActive(true);

                    Image boxImg = model.transform.Find("obj/box").gameObject.GetComponent<Image>();

                    boxImg.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_000" + quality + "_0"];

                    boxImg.gameObject.SetActive(true);
                }

                // The stack count is shown only for stacks larger than one.
                if (Singleton<GsGameData>.Instance.propList[i].num > 1)
                {
                    Text numText = model.transform.Find("obj/num").gameObject.GetComponent<Text>();

                    numText.text = Singleton<GsGameData>.Instance.propList[i].num.ToString();

                    numText.gameObject.SetActive(true);
                }

                EventTriggerListener.Get(model.gameObject).onClick = OnComfirm;

                itemList.Add(model);
            }
        }
        EventTriggerListener.Get(btnClosePanel.gameObject).onClick = OnBackPanel;
    }

    /// <summary>
    /// Selects a mould. It clears the scroll list and any earlier selection, then rebuilds the
    /// mould icon, price, preview and materials from curModelCode. OnSetMedicinePrice,
    /// OnSetViewMedicine and OnSetMaterials all need curModelCode to be set first.
    /// </summary>
    public void OnComfirm(GameObject go)
    {

      
        DestroyObject(itemList);
        // materialList also holds the previous preview icon, so destroying it and itemIcon removes
        // every trace of the earlier mould.
        if (materialList.Count > 0)
        {
            DestroyObject(materialList);
            Destroy(itemIcon);
        }
        string[] arr = go.name.Split('_');
        curModelCode = int.Parse(arr[1]);
        manufacturePanel.gameObject.SetActive(true);
        scrollPanel.gameObject.SetActive(false);

        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;

        int quality = Singleton<GsGameData>.Instance.propCfgMap[curModelCode].quality_id;
        string icon = Singleton<GsGameData>.Instance.propCfgMap[curModelCode].icon;
        itemIcon = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        itemIcon.transform.SetParent(modelPanelManu, false);
        GsGameItem gameItem = itemIcon.GetComponent<GsGameItem>();
        gameItem.OnInit(GsGameItem.ICON_TYPE.ITEM, string.Empty, icon, quality, 0, GsGameItem.BOX_TYPE.NOBOX);

        // Hiding this placeholder marks the mould slot as filled. OnClickSynth checks it to know a
        // mould is present.
        modelPanelManu.Find("Text").gameObject.SetActive(false);

        OnSetMedicinePrice();
        OnSetViewMedicine();
        OnSetMaterials();
    }

    /// <summary>
    /// Closes the scroll list without choosing. It destroys the list entries and returns to the
    /// crafting view, leaving any earlier selection in place.
    /// </summary>
    public void OnBackPanel(GameObject go = null)
    {
        DestroyObject(itemList);
        manufacturePanel.gameObject.SetActive(true);
        scrollPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each recipe material is a string code_kind_needed. Kind 1 counts props by adding up num over
    /// all matching propList entries. Any other kind counts one per matching entry in
    /// equipmentList.
    /// </summary>
    public void OnSetMaterials()
    {
        canConfirm = true;
        List<string> materials = Singleton<GsGameData>.Instance.equisynCfgMap[curModelCode].materials;
        for (int i = 0; i < materials.Count; i++)
        {
            string[] material = materials[i].Split('_');
            int count = 0;
            string icon =string.Empty;
            int quality ;
            if (int.Parse(material[1]) == 1)
            {
                icon = Singleton<GsGameData>.Instance.propCfgMap[int.Parse(material[0])].icon;
                quality = Singleton<GsGameData>.Instance.propCfgMap[int.Parse(material[0])].quality_id;
                for (int j = 0; j < Singleton<GsGameData>.Instance.propList.Count; j++)
                {
                    if (Singleton<GsGameData>.Instance.propList[j].code == int.Parse(material[0]))
                    {
                        count += Singleton<GsGameData>.Instance.propList[j].num;
                    }
                }
            }
            else
            {
                icon = Singleton<GsGameData>.Instance.equipCfgMap[int.Parse(material[0])].icon;
                quality = Singleton<GsGameData>.Instance.equipCfgMap[int.Parse(material[0])].quality_id;
                for (int k = 0; k < Singleton<GsGameData>.Instance.equipmentList.Count; k++)
                {
                    if (Singleton<GsGameData>.Instance.equipmentList[k].code == int.Parse(material[0]))
                    {
                        count += 1;
                    }
                }
            }

            string str;
            // Example: a material "1001_1_3" while holding 2 gives "<color=red>2</color>/3" and
            // sets canConfirm false. Holding 3 gives "3/3".
            if (count >= int.Parse(material[2]))
            {
                str = count + "/" + material[2];
            }
            else
            {
                str = "<color=red>" + count + "</color>" + "/" + material[2];
                canConfirm = false;
            }

            GameObject item = Instantiate(Resources.Load("Prefabs/qiaojiang/materitem")) as GameObject;
            item.transform.SetParent(item_panels[i], false);

            // Quality 1 items get no frame. Higher qualities use the rata_<quality> sprite.
            if (quality > 1)
            {
                item.transform.Find("iconbox").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_" + quality];
                item.transform.Find("iconbox").gameObject.SetActive(true);
            }
            if (Singleton<GsResourceManager>.Instance.iconMap.ContainsKey(icon))
            {
                item.transform.Find("iconimg").GetComponent<Image>().sprite = Singleton<GsResourceManager>.Instance.iconMap[icon];
            }
            
            item.transform.Find("text").GetComponent<Text>().text = str;
            
            // material is declared inside the loop body, so each closure keeps its own split array
            // and shows info for its own material.
            EventTriggerListener.Get(item.gameObject).onClick = delegate(GameObject go)
            {
                Singleton<UIManager>.Instance.showItemInfoByCode(int.Parse(material[0]), int.Parse(material[1]));
            };
            materialList.Add(item);
        }
    }

    /// <summary>
    /// Shows the recipe's product in the preview. etype 2 reads equipCfgMap; any other value reads
    /// propCfgMap.
    /// </summary>
    public void OnSetViewMedicine()
    {
        int etype = Singleton<GsGameData>.Instance.equisynCfgMap[curModelCode].etype;
        int ecode = Singleton<GsGameData>.Instance.equisynCfgMap[curModelCode].ecode;
        string icon = string.Empty;
        int quality;
        string name = string.Empty;
        if (etype == 2)
        {
            icon = Singleton<GsGameData>.Instance.equipCfgMap[ecode].icon;
            quality = Singleton<GsGameData>.Instance.equipCfgMap[ecode].quality_id;
            name = Singleton<GsGameData>.Instance.equipCfgMap[ecode].name;
        }
        else
        {
            icon = Singleton<GsGameData>.Instance.propCfgMap[ecode].icon;
            quality = Singleton<GsGameData>.Instance.propCfgMap[ecode].quality_id;
            name = Singleton<GsGameData>.Instance.propCfgMap[ecode].name;
        }
       
        GameObject itemIcon = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        itemIcon.transform.SetParent(manuViewPanel.Find("icon"), false);
        GsGameItem gameItem = itemIcon.GetComponent<GsGameItem>();
        gameItem.OnInit(GsGameItem.ICON_TYPE.ITEM, string.Empty, icon, quality, 0, GsGameItem.BOX_TYPE.NOBOX);
        // This local icon shadows the itemIcon field. It is stored in materialList so it is
        // destroyed together with the material slots.
        materialList.Add(itemIcon);
        // GAME_COLOR is indexed by quality - 1, so quality 1 uses entry 0.
        preObjName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[quality - 1] + ">" + name + "</color>";
        // The description comes from the mould's own prop config, not from the product's.
        preObjDesc.text = Singleton<GsGameData>.Instance.propCfgMap[curModelCode].desc;
    }

    public void OnSetMedicinePrice()
    {
        int price = Singleton<GsGameData>.Instance.equisynCfgMap[curModelCode].silver;
        int rate = Singleton<GsGameData>.Instance.equisynCfgMap[curModelCode].rate;

        manuPrice.text = price.ToString();
        // Integer division truncates, so a rate of 12500 shows as 12%.
        manuRate.text = "成功率:" + rate / 1000 + "%";
        synPrice = price;
    }

    /// <summary>
    /// Checks in order: already synthesizing, mould missing, materials short, silver short. Only
    /// when all pass does it play the sound, set isSynthing and close the halves.
    /// </summary>
    public void OnClickSynth(GameObject go)
    {
        Debuger.Log("OnClickSynth");
        if (isSynthing)
        {
            return;
        }
        if (modelPanelManu.Find("Text").gameObject.activeInHierarchy)
        {
            Singleton<UIManager>.Instance.TestShowMessage(transform, "模具不存在");
            return;
        }
        if (canConfirm)
        {
            int silver = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
            if (silver >= synPrice)
            {
                Singleton<SoundManager>.Instance.playAudio(audioSource, "equip_synthesis");
                isSynthing = true;
                openOrCloseAnimation();
            }
            else
            {
                Singleton<UIManager>.Instance.TestShowMessage(transform, "银两不足");
            }
        }
        else
        {
            Singleton<UIManager>.Instance.TestShowMessage(transform, "所需材料不足");
        }
    }


    #endregion

    #region 动画
    /// <summary>
    /// Toggles the bagua halves over 1 s. Closing calls completeAddModel when done, which goes on
    /// to the spin. Opening calls completeOpenBagua when done.
    /// </summary>
    private void openOrCloseAnimation()
    {
        TweenParams tp = new TweenParams().SetEase(Ease.InOutCubic);

        if (isOpen)
        {
            bagua1.DOLocalMoveX(0, 1f, false).SetAs(tp);
            bagua2.DOLocalMoveX(0, 1f, false).SetAs(tp).OnComplete(this.completeAddModel);
            isOpen = false;
        }
        else
        {
            bagua1.DOLocalMoveX(-180f, 1f, false).SetAs(tp);
            bagua2.DOLocalMoveX(180f, 1f, false).SetAs(tp).OnComplete(completeOpenBagua);
            isOpen = true;
        }
    }

    /// <summary>
    /// The mould slot's click is cleared so no new mould can be chosen while the circle spins.
    /// </summary>
    private void completeAddModel()
    {
        Debuger.Log("开始合成");
        EventTriggerListener.Get(modelPanelManu.gameObject).onClick = null;
        angelBaguaPanel();
        guang.gameObject.SetActive(true);
        guang.GetComponent<Image>().CrossFadeAlpha(1, 2, true);
        // Invoke looks the method up by name, so renaming Do stops the glow from fading out after
        // its 2 s fade-in.
        Invoke("Do", 2);

    }

    private void Do()
    {
        guang.GetComponent<Image>().CrossFadeAlpha(0, 2, true);
    }

    /// <summary>
    /// Runs after every opening. Outside a synthesis it only enables choosing a mould. After a
    /// synthesis it uses isSuccessSynth to choose the success or failure animation.
    /// </summary>
    private void completeOpenBagua()
    {
        if (isSynthing)
        {
            modelPanelManu.Find("Text").gameObject.SetActive(true);

            if (Singleton<GsGameData>.Instance.isSuccessSynth)
            {
                int etype = Singleton<GsGameData>.Instance.equisynCfgMap[curModelCode].etype;
                int ecode = Singleton<GsGameData>.Instance.equisynCfgMap[curModelCode].ecode;
                string icon = string.Empty;
                if (etype == 2)
                {
                    icon = Singleton<GsGameData>.Instance.equipCfgMap[ecode].icon;
                }
                else
                {
                    icon = Singleton<GsGameData>.Instance.propCfgMap[ecode].icon;
                }
                // The mould icon is reused to show the product. It is moved up to manufacturePanel
                // so it can fly out of the slot.
                itemIcon.GetComponent<GsGameItem>().changeIcon(icon);
                itemIcon.transform.SetParent(manufacturePanel, false);

                synthSuccess();

                Singleton<UIManager>.Instance.TestShowMessage(transform, "合成成功");
            }
            else
            {
                synthFailure();
                Singleton<UIManager>.Instance.TestShowMessage(transform, "合成失败");
                Singleton<SoundManager>.Instance.playAudio(audioSource, "failure");
            }

            // Silver is subtracted locally whatever the outcome. For example, 500 silver and a
            // price of 120 leaves 380.
            manuPrice.text = "0";
            manuRate.text = "0%";
            int sliverNum = Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver");
            Singleton<GsGameData>.Instance.GameProperty.SetIntValue("silver", sliverNum - synPrice);
            // The home page's silver text is refreshed only if that form is already registered.
            if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("shouye_panel"))
            {
                MainPage mainPage = Singleton<UIManager>.Instance.UIFormMap["shouye_panel"].GetComponent<MainPage>();
                mainPage.SetSliverText();
            }
        }
        else
        {
            EventTriggerListener.Get(modelPanelManu.gameObject).onClick = OnShowViewItem;
        }
    }

    /// <summary>
    /// Rotates midCircle to 90° when open, otherwise 0°, then opens the halves. Its only caller is
    /// Start, where isOpen is still false.
    /// </summary>
    private void angelTheBagua()
    {
        float curangle;
        if (isOpen)
        {
            curangle = 90;
        }
        else
        {
            curangle = 0;
        }
        TweenCallback back = this.completeAngel;
        midCircle.DOLocalRotate(new Vector3(0, 0, curangle), 1, RotateMode.Fast).SetEase(Ease.InOutCubic).OnComplete(back);
    }

    private void completeAngel()
    {
        openOrCloseAnimation();
    }

    private void angelBaguaPanel()
    {
        TweenCallback back = this.completeSycAnima;
        // -1800° is five full turns. FastBeyond360 makes the tween actually spin; a shortest-path
        // rotation would treat the target as 0°.
        outCircle.DOLocalRotate(new Vector3(0, 0, -1800), 4, RotateMode.FastBeyond360).SetEase(Ease.InOutCirc).OnComplete(back);
    }

    private void completeSycAnima()
    {
        // completeSynth reopens the halves when the server answers. Materials and preview are
        // removed at once, and the placeholder is shown again because the mould is consumed.
        Singleton<GsGameData>.Instance.gamenet.SendSynthetic(curModelCode, this.completeSynth);
        DestroyObject(materialList);
        preObjName.text = string.Empty;
        preObjDesc.text = string.Empty;
        guang.gameObject.SetActive(false);
        modelPanelManu.Find("Text").gameObject.SetActive(true);
    }

    public void completeSynth()
    {
        openOrCloseAnimation();
    }

    /// <summary>
    /// Shrinks the product icon to zero and moves it to (250, -900) over 1 s. It then uses the same
    /// cleanup as a failure.
    /// </summary>
    private void synthSuccess()
    {
        itemIcon.transform.DOScale(new Vector3(0f, 0f, 1f), 1);
        TweenCallback back = this.completeSynthFailure;
        itemIcon.transform.DOLocalMove(new Vector3(250, -900f, 0f), 1, false).OnComplete(back).SetEase(Ease.Linear);
    }

    private void synthFailure()
    {
        TweenCallback back = this.completeSynthFailure;
        // Four 0.25 s yoyo loops make a 1 s wobble to 20° and back twice.
        itemIcon.transform.DOLocalRotate(new Vector3(0f, 0f, 20), 0.25f).SetLoops(4, LoopType.Yoyo).OnComplete(back).SetEase(Ease.InOutQuad);
    }

    /// <summary>
    /// Shared end of both outcomes. It removes the icon, allows choosing a mould again, hides the
    /// glow and clears isSynthing.
    /// </summary>
    private void completeSynthFailure()
    {
        Destroy(itemIcon);
        EventTriggerListener.Get(modelPanelManu.gameObject).onClick = OnShowViewItem;
        guang.gameObject.SetActive(false);
        guang.GetComponent<Image>().CrossFadeAlpha(0, 0.1f, false);
        isSynthing = false;
    }
    #endregion

    /// <summary>
    /// Empties both tracking lists and drops them. The GameObjects themselves are not destroyed
    /// here.
    /// </summary>
    public override void OnDestory()
    {
        materialList.Clear();
        materialList = null;
        itemList.Clear();
        itemList = null;
    }

    /// <summary>
    /// Destroys every object in the list, then clears it. An empty list is just cleared.
    /// </summary>
    public void DestroyObject(List<GameObject> list)
    {
        if (list.Count > 0)
        {
            foreach (GameObject item in list)
            {
                Destroy(item);
            }
        }

        list.Clear();
    }
}
