/*
 * Shows the player's pills (items of type 4, best quality first) as a grid and lets one be used on
 * the member passed to OnInit. Picking a cell fills the top panel with that stack's icon, name,
 * description and a count field; the reduce and add buttons and direct edits keep the count
 * between 1 and the stack size. Use sends the request with completeUse as its callback, which
 * shrinks or removes the stack in shared data and rebuilds the grid. Start builds the grid with a
 * coroutine, one cell per frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using System.Linq;
public class DanyaoPanel : GsUIForm {

    /// <summary>
    /// Member the pill is used on; it stays 0 until OnInit is called.
    /// </summary>
    private int memberid;
    private Transform topPanel;
    private Transform currentItem;
    private Text name;
    private Text desc;
    private Button btn_reduce;
    private Button btn_add;
    private InputField useNum;
    private Button btn_use;
    
    
    /// <summary>
    /// Selected stack; null means nothing is chosen and ShowCurrentItem hides the top panel.
    /// </summary>
    private uProp currentProp;



    /// <summary>
    /// Grid cells made by LoadAllDanyao; each rebuild destroys and clears them first.
    /// </summary>
    private List<GameObject> ItemList;

    private Button btnClose;

    //scrollview的content
    private Transform scrollContent;


    private void Awake(){
        myParentPanel = transform;
        topPanel = myParentPanel.Find("top/top_panel");
        currentItem = topPanel.Find("IconItem");
        name = topPanel.Find("name").GetComponent<Text>();
        desc = topPanel.Find("desc").GetComponent<Text>();
        
        btn_reduce = topPanel.Find("num/reduce").GetComponent<Button>();
        btn_add = topPanel.Find("num/add").GetComponent<Button>();
        useNum = topPanel.Find("num/InputFile").GetComponent<InputField>();
        btn_use = topPanel.Find("btn_use").GetComponent<Button>();



        btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;

        

        scrollContent = myParentPanel.Find("bottom/scrollView/content");

        // Every change to the count text, including changes this class makes, is passed through
        // OnChangeValue.
        useNum.onValueChange.AddListener((string a) => { OnChangeValue(); });
        btn_reduce.onClick.AddListener(OnClickReduce);
        btn_add.onClick.AddListener(OnClickAdd);
        btn_use.onClick.AddListener(OnClickUse);
    }

	// Use this for initialization
	void Start () {
        // Created before the coroutine starts, because LoadAllDanyao calls clearItems, which reads
        // this list.
        ItemList = new List<GameObject>();
        StartCoroutine(LoadAllDanyao());
    }

    public void OnInit(int memberid){
        this.memberid = memberid;
    }

    /// <summary>
    /// 丹药背包将丹药加载出来
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadAllDanyao(){
        // propData is keyed by prop id; only type 4 entries are taken, highest quality first.
        var danyaoList = from propitem in Singleton<GsGameData>.Instance.propData
                   where propitem.Value.type == 4
                   orderby propitem.Value.quality descending
                   select propitem;
        // Old cells are destroyed before new ones are made, so a rebuild never leaves duplicates.
        clearItems();
       
        foreach (KeyValuePair<int, uProp> propitem in danyaoList)
        {
            uProp prop = propitem.Value;
            GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Cangku/Item"));
            obj.transform.SetParent(scrollContent, false);
            Image boximg = obj.transform.Find("obj/box").GetComponent<Image>();
            Image iconimg = obj.transform.Find("obj/icon").GetComponent<Image>();
            Text num = obj.transform.Find("obj/num").GetComponent<Text>();
            boximg.sprite = Singleton<GsResourceManager>.Instance.iconMap["rata_0001"];
            boximg.gameObject.SetActive(true);
            // Icon names come from the prop config; a code or icon missing from either map throws
            // KeyNotFoundException.
            iconimg.sprite = Singleton<GsResourceManager>.Instance.iconMap[Singleton<GsGameData>.Instance.propCfgMap[prop.code].icon];

            iconimg.gameObject.SetActive(true);
            num.text = prop.num.ToString();
            num.gameObject.SetActive(true);
            
            // Appends "_<prop id>" to the clone's name so OnClickItem can read the id back, e.g.
            // "Item(Clone)_57" splits to give "57" at index 1.
            obj.name += "_"+prop.id;
            EventTriggerListener.Get(obj).onClick = OnClickItem;

            ItemList.Add(obj);
            // Waits one frame per cell, spreading the build over several frames.
            yield return null;
        }
        
        StopCoroutine(LoadAllDanyao());
    }

    public void ShowCurrentItem(){
        topPanel.gameObject.SetActive(true);
        if(currentProp != null){
            zProp p = Singleton<GsGameData>.Instance.propCfgMap[currentProp.code];
            // The top icon shows the stack size as its label.
            currentItem.GetComponent<GsGameItem>().OnInit(GsGameItem.ICON_TYPE.ITEM,string.Empty,p.icon,1,0, GsGameItem.BOX_TYPE.BOX,currentProp.num.ToString(), false);
            name.text = p.name;
            desc.text = p.desc;
            // The count starts at 1 for each new selection.
            useNum.text = "1";
        }else{
            topPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 选择丹药
    /// </summary>
    public void OnClickItem(GameObject go){
        string[] ary = go.name.Split('_');
        // Index 1 is the id only if the prefab name has no underscore of its own.
        currentProp = Singleton<GsGameData>.Instance.propData[int.Parse(ary[1])];
        ShowCurrentItem();
    }

    /// <summary>
    /// 丹药使用
    /// </summary>
    public void OnClickUse(){
        if (currentProp == null) {
            Singleton<UIManager>.Instance.TestShowMessage(transform, "请先选择丹药");
            return;
        }
        // OnChangeValue keeps the count between 1 and the stack size once an item is chosen;
        // non-numeric text is left as typed and nothing is used.
        int value;
        if (!int.TryParse(useNum.text, out value)) { return; }
        //丹药使用
        Singleton<GsGameData>.Instance.gamenet.SendSellProp(currentProp.code,value,1,memberid,completeUse);
    }

    public void OnChangeValue(){
        int num;
        // Non-numeric text, or any text before an item is chosen, is left as typed; otherwise the
        // value is clamped to 1..stack size, so a stack of 5 turns 9 into 5 and 0 into 1.
        if (currentProp == null || !int.TryParse(useNum.text, out num)) { return; }
        if (num > currentProp.num) { num = currentProp.num; }
        if (num <= 0) { num = 1; }
        useNum.text = num.ToString();
    }
    /// <summary>
    /// 丹药数量便捷减少按钮
    /// </summary>
    public void OnClickReduce(){
        if(currentProp != null){
            int num;
            // Unparsable text reads as 0, so reduce then floors to 1; otherwise 3 becomes 2 and 1
            // stays 1.
            int.TryParse(useNum.text, out num);
            num --;
            if (num <= 0) { num = 1; }
            useNum.text = num.ToString();
        }else{
            Singleton<UIManager>.Instance.TestShowMessage(transform, "请先选择丹药");
        }
    }

    /// <summary>
    /// 丹药数量便捷增加按钮
    /// </summary>
    public void OnClickAdd(){
        if (currentProp != null) {
            int num;
            // Unparsable text reads as 0, so add gives 1; the result is capped at the stack size,
            // e.g. with a stack of 4, 4 stays 4.
            int.TryParse(useNum.text, out num);
            num++;
            if (num > currentProp.num) { num = currentProp.num; }
            useNum.text = num.ToString();
        } else {
            Singleton<UIManager>.Instance.TestShowMessage(transform, "请先选择丹药");
        }
    } 

    public void completeUse(){
        // The count is read from the field when the reply arrives; using all or more removes the
        // stack from propData and propList, otherwise it is reduced, e.g. a stack of 5 with 2 used
        // leaves 3.
        int num = int.Parse(useNum.text);
        if(num >= currentProp.num){
            Singleton<GsGameData>.Instance.propData.Remove(currentProp.id);
            Singleton<GsGameData>.Instance.propList.Remove(currentProp);
            currentProp = null;
        }else{
            currentProp.num -= num;
        }
        ShowCurrentItem();
        // Any running build is stopped before a new one starts, so two builds never add cells at
        // once.
        StopAllCoroutines();
        StartCoroutine(LoadAllDanyao());
    }

    private void clearItems(){
        for (int i = 0; i < ItemList.Count; i++){
            Destroy(ItemList[i]);
        }
        ItemList.Clear();
    }


    public override void OnDestory()
    {
        // Only empties the list; the cells themselves are children of the form.
        ItemList.Clear();
        ItemList = null;
    }
}
