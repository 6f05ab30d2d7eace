/*
 * Runs a slot-based equipment picker for one member. OnInit records the slot and member, shows the
 * piece currently worn in that slot as a card at the top, then fills a scrolling list with every
 * owned piece whose pos equals the slot. The wear and unload buttons carry the equipment id and
 * slot in their GameObject names, and the click handlers split those names apart to send requests
 * through the game network object. The OnRecv methods handle the replies by rebuilding the card
 * and the list. equipItemMap links each listed id to its row so the list can be cleared before
 * every rebuild.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;


public class EquipmentSelect: GsUIForm
{
	private Button btnClose;
	private Transform currPanel;
	private Transform equipItemPanel;
	/// <summary>
	/// Card for the piece currently worn in the slot. It is null when nothing is worn, and it is
	/// set back to null after an unload reply.
	/// </summary>
	private GameObject currEquip;
	private Transform bottomCanvas;

	/// <summary>
	/// List rows keyed by equipment id. The map is created in OnInit, so updateEquip and
	/// clearEquipMap need OnInit to have run first. OnDestory sets it to null.
	/// </summary>
	private Dictionary<int,GameObject> equipItemMap;
	/// <summary>
	/// Slot being edited. updateEquip keeps only owned equipment whose pos equals this value.
	/// </summary>
	private int _place;
	private int currId;
	private int memberId;

	void Start()
	{

	}

	/// <summary>
	/// Resolves the child transforms by path, so the prefab must contain these names.
	/// GameObject.Find returns null when no active object named bottomCanvas exists, and the
	/// .transform access then throws.
	/// </summary>
	public override void Awake ()
	{
		myParentPanel = this.transform;
		bottomCanvas = GameObject.Find("bottomCanvas").transform;
		btnClose = myParentPanel.Find("bt_close").GetComponent<Button>();
		currPanel = myParentPanel.Find("top/equip_item_panel");
		equipItemPanel = myParentPanel.Find("bottom/scrollView/content");

		EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
    }

    /// <summary>
    /// id only acts as a flag here. When it is non-zero, the worn piece is read from the member's
    /// equipMap at place rather than looked up by id. With id 0 the top card stays empty and only
    /// the list is built.
    /// </summary>
    public void OnInit(int place, int id, int memberid)
	{
		memberId = memberid;
		_place = place;
		// Must exist before updateEquip runs below, because clearEquipMap iterates it.
		equipItemMap = new Dictionary<int, GameObject> ();
		zEquipmentDate curr = null;
		if(id!=0)
		{
			zMember member = Singleton<GsGameData>.Instance.memberMap [memberid];
			curr = member.equipMap [_place];
			AddCurrEquipItem (curr);
		}
		
		updateEquip();

	}

	public void updateEquip()
	{
		clearEquipMap ();
		// OrderByDescending re-sorts the whole sequence by grade. LINQ ordering is stable, so
		// pieces with equal grade keep the weapontype order from the OrderBy. Example: grade/type
		// pairs 5/2, 5/1, 3/1 come out as 5/1, 5/2, 3/1.
		IEnumerable<zEquipmentDate> equipList = Singleton<GsGameData>.Instance.equipmentList.Where(delegate(zEquipmentDate equip) 
		{ 
			return equip.pos == _place;
		}).OrderBy(delegate(zEquipmentDate equip){
			return equip.weapontype;
		}).OrderByDescending(delegate(zEquipmentDate equip){
			return equip.grade;
		});

		// AddEquipItem receives the config's pos, and that value decides which text layout the row
		// uses.
		foreach(var item in equipList)
		{
			var equipItem = Singleton<GsGameData>.Instance.equipCfgMap[item.code];
			AddEquipItem(equipItem.pos, item);
		}
	}

	/// <summary>
	/// Buttons are named btnUp_{id}_{pos} in AddEquipItem. So place here holds the equipment id and
	/// equipid holds the slot. Both reach SendUpEquip in id-then-slot order, with 1 as the first
	/// argument.
	/// </summary>
	public void UpEquip(GameObject go)
	{
		string[] str = go.name.Split('_');
		int place = int.Parse (str [1]);
		int equipid = int.Parse (str [2]);
        Singleton<GsGameData>.Instance.gamenet.SendUpEquip(1, memberId, place, equipid);
    }

    /// <summary>
    /// Reply to a wear request. It replaces the top card with the newly worn piece, then rebuilds
    /// the list from the current equipmentList.
    /// </summary>
    public void OnRecvUpEquip(zEquipmentDate equipData)
    {
        AddCurrEquipItem(equipData);
        updateEquip();
    }

    /// <summary>
    /// _place is the config pos passed in by updateEquip and shadows the field. The value 1 selects
    /// the weapontype-based text; any other value selects the pos-based text.
    /// </summary>
    private void AddEquipItem(int _place, zEquipmentDate _equipData)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Equipment/equip_item")) as GameObject;
        go.transform.SetParent(equipItemPanel, false);

        var item_right = go.transform.Find("equip_icon_panel");

        zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap[_equipData.code];

        GameObject iconItem = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        iconItem.transform.SetParent(item_right, false);
        GsGameItem gsItem = iconItem.GetComponent<GsGameItem>();
        gsItem.OnInit(GsGameItem.ICON_TYPE.EQUIP, string.Empty, equipCfg.icon, equipCfg.quality_id, _equipData.locked, GsGameItem.BOX_TYPE.BOX, string.Empty, false);

        Button button = go.transform.Find("btn_wear").GetComponent<Button>();
        // UpEquip parses this name back into id and slot, so changing the format here means
        // changing that parser too.
        button.name = "btnUp_" + _equipData.id + "_" + equipCfg.pos;
        EventTriggerListener.Get(button.gameObject).onClick = UpEquip;

        // equipInfo reads the id from the second '_' segment of this name.
        go.name = "equipItem_" + _equipData.id;
        EventTriggerListener.Get(go).onClick = equipInfo;
        // Dictionary.Add throws on a duplicate id. updateEquip clears the map before adding, so
        // each id appears once per rebuild.
        equipItemMap.Add(_equipData.id, go);

        if (_place == 1)
        {
            EquipTextFormType(go, _equipData);
        }
        else
        {
            EquipTextFormPos(go, _equipData);
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, but the map entry is removed at once.
    /// </summary>
    private void DeleteEquipItem(int id)
    {
        if (equipItemMap.ContainsKey(id))
        {
            Destroy(equipItemMap[id]);
            equipItemMap.Remove(id);
        }
    }

    /// <summary>
    /// Any previous card is destroyed before the new one is built, so at most one worn-piece card
    /// exists at a time.
    /// </summary>
    private void AddCurrEquipItem(zEquipmentDate equipData)
    {
        zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap [equipData.code];
        if (currEquip != null)
        {
            Destroy(currEquip);
        }
		currId = equipData.id;
        currEquip = Instantiate(Resources.Load("Prefabs/Equipment/equip_exist_item")) as GameObject;
        currEquip.transform.SetParent(currPanel,false);

        var item_right = currEquip.transform.Find("equip_icon_panel");
        GameObject iconItem = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
        iconItem.transform.SetParent(item_right, false);
        GsGameItem gsItem = iconItem.GetComponent<GsGameItem>();
        gsItem.OnInit(GsGameItem.ICON_TYPE.EQUIP, string.Empty, equipCfg.icon, equipCfg.quality_id, equipData.locked, GsGameItem.BOX_TYPE.BOX, string.Empty, false);

        Text text_2 = currEquip.transform.Find("equip_name").GetComponent<Text>();
        Button button = currEquip.transform.Find("btn_uload").GetComponent<Button>();
        // Format is btnDown_3_{id}_{pos}. OnClickDown splits it into the request type 3, the id
        // and the slot.
        button.name = "btnDown_" + 3 + "_" + equipData.id +"_" + equipCfg.pos;
        EventTriggerListener.Get(button.gameObject).onClick = OnClickDown;

        // GAME_COLOR is indexed from quality_id - 1, so quality 1 takes the first colour.
        text_2.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[equipCfg.quality_id - 1] + ">" + equipCfg.name + "</color>";

        // Unlike the list rows, the card picks its layout from weapontype: any non-zero weapontype
        // uses the type-based text.
        if (equipCfg.weapontype != 0)
        {
           EquipTextFormType(currEquip,equipData);
        }
        else
        {
            EquipTextFormPos(currEquip, equipData);
        }
    }

    public void OnClickDown(GameObject go)
    {
        string[] str = go.name.Split('_');
        int type = int.Parse(str[1]);
        int equipid = int.Parse(str[2]);
        int place = int.Parse(str[3]);
        // The id is sent before the slot, matching the argument order in UpEquip.
        Singleton<GsGameData>.Instance.gamenet.SendUpEquip(type, memberId, equipid, place);            
    }


    /// <summary>
    /// Reply to an unload. The argument is not read. The card is removed and the list is rebuilt,
    /// so the unloaded piece can appear in the list again.
    /// </summary>
    public void OnRecvDown(zEquipmentDate _equipData)
    {
        if (currEquip != null)
        {
            Destroy(currEquip);
            currEquip = null;
        }
        updateEquip();
    }


    /// <summary>
    /// Fills the text_1 to text_4 labels with the stats that matter for the slot pos. text_5 is
    /// looked up but left as it is. The null checks only log and do not stop the method.
    /// </summary>
    private void EquipTextFormPos(GameObject go, zEquipmentDate equip)
    {
        Debuger.Log("EquipTextFormPos:"+equip.pos);
        if (go == null)
        {
            Debuger.Log("go is null");
        }
        if (equip == null)
        {
            Debuger.Log("equip is null");
        }
        zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap[equip.code];

        Text text_top_r = go.transform.Find("equip_name").GetComponent<Text>();
        Text text_l2 = go.transform.Find("text_1").GetComponent<Text>();
        Text text_l3 = go.transform.Find("text_2").GetComponent<Text>();
        Text text_r2 = go.transform.Find("text_3").GetComponent<Text>();
        Text text_r3 = go.transform.Find("text_4").GetComponent<Text>();
        Text text_r4 = go.transform.Find("text_5").GetComponent<Text>();

        text_l2.text = "评分:" + equip.grade;
        text_top_r.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[equipCfg.quality_id - 1] + ">" + equipCfg.name + "</color>";

        // Slots 3 and 4 show the same stats. Any pos not listed here leaves text_2 to text_4 as
        // the prefab set them.
        switch (equipCfg.pos)
        {
            case 2:
                text_l3.text = "会心:" + equipCfg.crit;
                text_r2.text = "命中:" + equipCfg.hit;
                text_r3.text = "卸力:" + equipCfg.unload;
                break;
            case 3:
                text_l3.text = "防御力:" + equipCfg.defense;
                text_r2.text = "生命值" + equipCfg.hp;
                text_r3.text = "内力:" + equipCfg.mp;
                break;
            case 4:
                text_l3.text = "防御力:" + equipCfg.defense;
                text_r2.text = "生命值" + equipCfg.hp;
                text_r3.text = "内力:" + equipCfg.mp;
                break;
            case 5:
                text_l3.text = "闪避:" + equipCfg.dodge;
                text_r2.text = "速度:" + equipCfg.speed;
                text_r3.text = "会心:" + equipCfg.crit;
                break;
            case 6:
                text_l3.text = "防御力:" + equipCfg.defense; 
                text_r2.text = "发挥:" + equipCfg.exert;
                text_r3.text = "命中:" + equipCfg.hit;
                break;

            case 7:
                text_l3.text = "生命值" + equipCfg.hp;
                text_r2.text = "内力:" + equipCfg.mp;

                // Slots 7 and 8 show only two stats, so the third line is hidden.
                text_r3.gameObject.SetActive(false);

                break;
            case 8:
                text_l3.text = "内力值:" + equipCfg.mp;
                text_r2.text = "命中:" + equipCfg.hit;

                text_r3.gameObject.SetActive(false);

                break;
            case 9:
                text_l3.text = "生命值" + equipCfg.hp;
                text_r2.text = "内力:" + equipCfg.mp;
                // critchance is divided by 1000 for display, so 1500 shows as 1.5%.
                text_r3.text = "会心倍率:"+(equipCfg.critchance / 1000f)+"%";

                break;
            case 10:
                text_l3.text = "生命值:" + equipCfg.hp;
                text_r2.text = "内力值:" + equipCfg.mp;
                text_r3.text = "会心:" + equipCfg.crit;

                break;

        }
    }

    /// <summary>
    /// text_2 always shows the min-max attack. text_4 starts as a placeholder and text_5 is hidden.
    /// Each weapontype case then fills text_3 and, for some types, text_4.
    /// </summary>
    private void EquipTextFormType(GameObject go, zEquipmentDate equip)
    {
        Debuger.Log("EquipTextFormType:" + equip.weapontype);
        if (go == null)
        {
            Debuger.Log("go is null");
        }
        if (equip == null)
        {
            Debuger.Log("equip is null");
        }
        zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap [equip.code];

        Text text_top_r = go.transform.Find("equip_name").GetComponent<Text>();
        Text text_l2 = go.transform.Find("text_1").GetComponent<Text>();
        Text text_l3 = go.transform.Find("text_2").GetComponent<Text>();
        Text text_r2 = go.transform.Find("text_3").GetComponent<Text>();
        Text text_r3 = go.transform.Find("text_4").GetComponent<Text>();
        Text text_r4 = go.transform.Find("text_5").GetComponent<Text>();

        text_l2.text = "评分:" + equip.grade;
        text_l3.text = "攻击:" + equipCfg.min_attack + '-' + equipCfg.max_attack;
        text_top_r.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[equipCfg.quality_id - 1] + ">" + equipCfg.name + "</color>";

        text_r3.text = "......";
        text_r4.gameObject.SetActive(false);

        switch (equipCfg.weapontype)
        {
            case 1:
                text_r2.text = "会心倍率:" + (equipCfg.critchance / 1000f) + "%";
                break;
            case 2:
                text_r2.text = "命中:" + equipCfg.hit;
                text_r3.text = "攻击范围:" + equipCfg.attack_range;

                // Every case that fills text_4 also sets it active explicitly.
                text_r3.gameObject.SetActive(true);

                break;
            case 3:
                text_r2.text = "闪避:" + equipCfg.dodge;
                break;
            case 4:
                text_r2.text = "卸力:" + equipCfg.unload;
                text_r3.text = "攻击范围:" + equipCfg.attack_range;

                text_r3.gameObject.SetActive(true);

                break;
            case 5:

                text_r2.text = "内功出招几率:" + equipCfg.defend_rate;
                text_r3.text = "外功出招几率:" + equipCfg.attack_rate;

                text_r3.gameObject.SetActive(true);

                break;
            case 6:
                text_r2.text = "会心:" + equipCfg.crit;
                text_r3.text = "攻击范围:" + equipCfg.attack_range;

                text_r3.gameObject.SetActive(true);

                break;
            // An unlisted weapontype leaves text_3 as the prefab set it and text_4 showing the
            // placeholder.
            default:
                break;
        }
    }

    /// <summary>
    /// The id comes from the row name equipItem_{id}. The record is fetched from the global
    /// equipData map and shown in a details form created on bottomCanvas.
    /// </summary>
    private void equipInfo(GameObject go)
    {
		string[] str = go.name.Split('_');
		int id = int.Parse (str [1]);
        zEquipmentDate equipData = Singleton<GsGameData>.Instance.equipData[id];
        GameObject equipPanel = Singleton<UIManager>.Instance.CreateForm(bottomCanvas, "equipmentDetailsPanel", "Prefabs/Equipment/equipment_details_panel");
        EquipmentInfo info = equipPanel.GetComponent<EquipmentInfo>();
        info.OnInit(equipData, 0, true, false);

    }


	/// <summary>
	/// Destroys every row and empties the map. It runs at the start of each list rebuild.
	/// </summary>
	public void clearEquipMap()
	{
		foreach(GameObject go in equipItemMap.Values)
		{
			Destroy (go);
		}
		equipItemMap.Clear ();
	}

    /// <summary>
    /// After this the map is null, so updateEquip must not run again unless OnInit runs first.
    /// </summary>
    public override void OnDestory()
    {
        clearEquipMap();
        equipItemMap = null;
    }

}
