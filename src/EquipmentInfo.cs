/*
 * Shows a detail popup for one piece of equipment: a colored name with its strengthen level, a
 * score, an icon with a lock toggle, one text row per base stat and one row per extra added value.
 * Awake caches child references once, and OnInit must then be called with the equipment record to
 * fill everything in and pick which button group is visible. OnInit writes position and id into
 * the icon and button names, and most click handlers split the clicked object's name on
 * underscores to get them back. Sell, resolve, change and an allowed strengthen close this popup,
 * while the lock handler flips the local locked flag and asks the storage or character panel to
 * refresh that item.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using System.Collections.Generic;

public class EquipmentInfo : GsUIForm
{	
	private Button btnClose;
	private Transform iconPanel;
	private Text equipName;
	private Text equipScore;
	private Button btnStrengthen;
	private Button btnStrengthen2;
	private Transform contentPanel;
	/// <summary>
	/// Rows instantiated into the content panel by AddProText and AddProText2; the list is created
	/// in OnInit before ShowInfo adds rows, and OnDestory destroys what it holds.
	/// </summary>
	private List<GameObject> textList;
	private Transform btnPanel_1;
	private Transform btnPanel_2;
	private Button btnDown;
	private Button btnChange;
    private Button btnSell;
    private Button btnResolve;
	private Transform bottomPanel;
    /// <summary>
    /// Found by name when selling, resolving or toggling the lock of a storage item; DoSell and
    /// DoResolve use it afterwards to refresh the storage list, so it has to be set before they
    /// run.
    /// </summary>
    private Transform cangkuPanel;
	/// <summary>
	/// Id of the shown record, set in OnInit; DoSell and DoResolve look the record up again through
	/// this id instead of keeping the object.
	/// </summary>
	public int    currEquipId;
	/// <summary>
	/// Owning character for worn equipment; stays 0 when OnInit is not given one, and is passed on
	/// to the strengthen, change and unequip requests.
	/// </summary>
	private int   memberid;
	public bool   isUsed;  //已上阵的装备

	void Start()
	{
		
	}

	/// <summary>
	/// Looks up children by fixed paths, so renaming a child in the prefab makes Find return null
	/// and the GetComponent call after it throw. bottomPanel is a scene-wide object found by name;
	/// tip popups and the follow-up strengthen and select forms are parented under it rather than
	/// under this popup.
	/// </summary>
	public override void Awake ()
	{
        myParentPanel = transform;
        bottomPanel = GameObject.Find("bottomCanvas").transform;
        btnClose = myParentPanel.Find("btn_close").GetComponent<Button>();
		EventTriggerListener.Get(btnClose.gameObject).onClick =OnClose;
		equipName = myParentPanel.Find("equipment_name").GetComponent<Text>();
		equipScore = myParentPanel.Find("score").GetComponent<Text>();
		iconPanel = myParentPanel.Find ("equipment_panel/iconPanel");
		contentPanel  = myParentPanel.Find ("contentbg/scrollView/content");
		btnPanel_1 = myParentPanel.Find ("btn_panel_1");
        btnPanel_2 = myParentPanel.Find("btn_panel_2");
		btnDown  = myParentPanel.Find("btn_panel_1/discharge").GetComponent<Button>();
		btnChange = btnPanel_1.Find("change").GetComponent<Button>();
		btnStrengthen = btnPanel_1.Find("strengthen").GetComponent<Button>();
		btnStrengthen2 = btnPanel_2.Find ("strengthen").GetComponent<Button> ();
        btnSell = btnPanel_2.Find("singelsell").GetComponent<Button>();
        btnResolve = btnPanel_2.Find("resolve").GetComponent<Button>();
	}

	/// <summary>
	/// Fills the popup for one record. isUsed shows the worn-item buttons and wins over isHid;
	/// isHid alone gives a read-only view with no buttons; otherwise the storage buttons show. The
	/// button and icon handlers are reassigned on each call.
	/// </summary>
	public  void OnInit (zEquipmentDate equipData,int memberid = 0,bool isHid = true,bool isUsed = false)
	{
		this.memberid = memberid;
		this.isUsed   = isUsed;
		currEquipId = equipData.id;
		textList = new List<GameObject> ();
		// Static config for this item type, keyed by code: name, quality, icon and slot position
		// come from here, while id, level, lock state and grade come from the record.
		zEquipmentCfg equipConf = Singleton<GsGameData>.Instance.equipCfgMap[equipData.code];
        // Only a positive strengthen level adds the suffix, so level 3 gives the name followed by
        // " (+3)" inside the quality color tag.
        if (equipData.strengthenlevel > 0)
        {
            // quality_id starts at 1 here: quality 1 reads GAME_COLOR[0].
            equipName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[equipConf.quality_id - 1] + ">" + equipConf.name + " (+" + equipData.strengthenlevel + ")</color>";
        }
        else
        {
            equipName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[equipConf.quality_id - 1] + ">" + equipConf.name + "</color>";
        }
        equipScore.text = "评分:" + equipData.grade;
        // The false argument to SetParent keeps the icon's local layout instead of its world
        // position.
        GameObject item = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/IconItem"));
        item.transform.SetParent(iconPanel, false);
		GsGameItem itemScript = item.GetComponent<GsGameItem> ();
       itemScript.OnInit(GsGameItem.ICON_TYPE.EQUIP, string.Empty, equipConf.icon, equipConf.quality_id, equipData.locked, GsGameItem.BOX_TYPE.BOX, string.Empty,false);
       itemScript.showLockImg(equipData.locked, true);
       // Unity names the instance after the prefab with "(Clone)" added, so position 5 and id 42
       // give "IconItem(Clone)_5_42"; OnClickLock1 splits on "_" and reads infos[1] as position
       // and infos[2] as id, which works only while the prefab name has no underscore.
       item.name += "_" + equipConf.pos + "_" + equipData.id;

        EventTriggerListener.Get(item.gameObject).onClick = OnClickLock1;
            //卸下装备
		btnDown.name = "btnDown_" + 3 + "_" + equipData.id + "_" + equipConf.pos;
		EventTriggerListener.Get(btnDown.gameObject).onClick = OnClickDown;
            //更换按钮
		btnChange.name = "btnChange_" + equipConf.pos + "_" + equipData.id;
		EventTriggerListener.Get(btnChange.gameObject).onClick = OnClickChange;
        //强化按钮1
        btnStrengthen.name = "btnstrengthen_" + equipConf.pos ;
		// The first strengthen button's name holds only the position, because OnClickStrength1
		// finds the item through the member's worn slots.
		EventTriggerListener.Get(btnStrengthen.gameObject).onClick = OnClickStrength1;
            //强化按钮2
        btnStrengthen2.name = "btnstrengthen_" + equipData.id;
        EventTriggerListener.Get(btnStrengthen2.gameObject).onClick = OnClickStrength2;
            //出售按钮
        btnSell.name = "btnSell_" + equipData.id;
        EventTriggerListener.Get(btnSell.gameObject).onClick = OnSingelSell;
            //分解按钮
        btnResolve.name = "btnResolver_"  + equipData.id;

        EventTriggerListener.Get(btnResolve.gameObject).onClick = OnSingelResolve;


        // Panel 1 holds unequip, change and strengthen for worn items; panel 2 holds strengthen,
        // sell and resolve for stored items.
        if (isUsed) {
			btnPanel_1.gameObject.SetActive(true);
			btnPanel_2.gameObject.SetActive(false);

		}else 	 if(isHid) {
			btnPanel_1.gameObject.SetActive(false);
			btnPanel_2.gameObject.SetActive(false);
            // In the read-only view the lock badge is hidden and the icon's click listener is
            // removed, so OnClickLock1 cannot be reached from this popup.
            itemScript.showLockImg(0, false);
			Destroy(item.GetComponent<EventTriggerListener>());
		}else{
			btnPanel_2.gameObject.SetActive(true);
			btnPanel_1.gameObject.SetActive(false);
            
		}
		ShowInfo (equipData);
	}

     /// <summary>
     /// Reads the sell price from config through the stored record's code, then either shows a
     /// confirmation popup with DoSell as its callback and the price to display, or sells at once,
     /// depending on Tips_Sell. cangkuPanel is found first because DoSell relies on it.
     /// </summary>
     public void OnSingelSell(GameObject  go)
	{
        cangkuPanel = GameObject.Find("cangku_panel").transform;
		int backgold = Singleton<GsGameData>.Instance.equipCfgMap[Singleton<GsGameData>.Instance.equipData[currEquipId].code].sellprice;
             
		if (Singleton<Config>.Instance.Tips_Sell)
		{

			GameObject  tipsItem = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Base/tips_panel"));
			tipsItem.transform.SetParent(bottomPanel, false);
			TipsPanel   tipsPanel = tipsItem.GetComponent<TipsPanel>();
			tipsPanel.onInit(TipsPanel.TipPanel.Sell, new DG.Tweening.TweenCallback(DoSell), backgold, "");
		}
		else
		{
			DoSell();
		}
	}

	/// <summary>
	/// A locked item is refused with a message and no request is sent. Otherwise the sell request
	/// goes out, the coin sound plays through the storage panel's audio source if that form is
	/// registered, else through the character panel's, and the record is removed from the local
	/// list without waiting for a reply before the storage list refreshes and the popup closes.
	/// </summary>
	public void DoSell()
	{
		zEquipmentDate  equipData = Singleton<GsGameData>.Instance.equipData[currEquipId];
        if (equipData.locked == 1)
        {
            Singleton<UIManager>.Instance.TestShowMessage(myParentPanel, "装备被锁定");
            return;
        }
		Singleton<GsGameData>.Instance.gamenet.SendSellSingelEquipment(equipData.id);
		 if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("cangku_panel")){
        		PlayerStorage  cangkuscript = Singleton<UIManager>.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
        		Singleton<SoundManager>.Instance.playAudio(cangkuscript.audioSource,"get_silver", 2, false);
        		
        } 
        else if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("juese_panel")){
                PlayerProperty   cangkuscript = Singleton<UIManager>.Instance.UIFormMap["juese_panel"].GetComponent<PlayerProperty>();
                Singleton<SoundManager>.Instance.playAudio(cangkuscript.audioSource, "get_silver", 2, false);
        }
              
        Singleton<GsGameData>.Instance.equipmentList.Remove(equipData);
		PlayerStorage   cangkuScript = cangkuPanel.GetComponent<PlayerStorage>();
		cangkuScript.EquipInfoInit();
        OnClose(gameObject);


	}

    /// <summary>
    /// Same flow as selling: Tips_Resolve chooses between a confirmation popup that calls DoResolve
    /// and resolving at once; no price is shown, so 0 is passed.
    /// </summary>
    public void OnSingelResolve(GameObject go)
    {
        cangkuPanel = GameObject.Find("cangku_panel").transform;
        if (Singleton<Config>.Instance.Tips_Resolve)
        {
            GameObject tipsItem = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Base/tips_panel"));
            tipsItem.transform.SetParent(bottomPanel, false);
            TipsPanel tipsPanel = tipsItem.GetComponent<TipsPanel>();
            tipsPanel.onInit(TipsPanel.TipPanel.Resolve, new DG.Tweening.TweenCallback(DoResolve), 0, "确定分解装备么");
        }
        else
        {
            DoResolve();
        }
    }

	/// <summary>
	/// Mirrors DoSell with the resolve request and the split sound: a locked item is refused,
	/// otherwise the record leaves the local list, the storage list refreshes and the popup closes.
	/// </summary>
	public void DoResolve()
	{
        zEquipmentDate equipData = Singleton<GsGameData>.Instance.equipData[currEquipId];
        if (equipData.locked == 1)
        {
            Singleton<UIManager>.Instance.TestShowMessage(myParentPanel, "装备被锁定");
            return;
        }
		Singleton<GsGameData>.Instance.gamenet.SendResolveSingelEquipment(equipData.id);

        if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey("cangku_panel"))
        {
            PlayerStorage cangkuscript = Singleton<UIManager>.Instance.UIFormMap["cangku_panel"].GetComponent<PlayerStorage>();
            Singleton<SoundManager>.Instance.playAudio(cangkuscript.audioSource, "split_prop", 2, false);
        } 
        else if(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("juese_panel")){
        PlayerProperty   cangkuscript = Singleton<UIManager>.Instance.UIFormMap["juese_panel"].GetComponent<PlayerProperty>();
        Singleton<SoundManager>.Instance.playAudio(cangkuscript.audioSource, "split_prop", 2, false);
        }
		Singleton<GsGameData>.Instance.equipmentList.Remove(equipData);
		PlayerStorage   cangkuScript = cangkuPanel.GetComponent<PlayerStorage>();
		cangkuScript.EquipInfoInit();
        OnClose(gameObject);
    }


    /// <summary>
    /// Worn-item path: the position in the button name selects the item from the member's equipMap.
    /// Strengthening is allowed only while the level is below the limit for the item's quality;
    /// with a limit of 10, level 9 opens the strengthen form and level 10 shows the max-level
    /// message.
    /// </summary>
    public void OnClickStrength1(GameObject go)
    {
        string[] infos = go.name.Split('_');
        int pos = int.Parse(infos[1]);
        zMember member = Singleton<GsGameData>.Instance.memberMap[memberid];
        zEquipmentDate equip = member.equipMap[pos];
        zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap[equip.code];
        int maxstrengthenlel = Singleton<GsGameData>.Instance.strengthenlimitMap[equipCfg.quality_id];
        if (equip.strengthenlevel < maxstrengthenlel)
        {
            // The popup closes before the strengthen form is created, and the new form gets both
            // the record and memberid.
            OnClose(gameObject);
            GameObject item = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "equipStrengthPanel", "Prefabs/Equipment/equipment_strength_Panel");
            EquipmentStrength itemScript = item.GetComponent<EquipmentStrength>();
            itemScript.OnInit(equip, memberid);
        }
        else {
            Singleton<UIManager>.Instance.TestShowMessage(transform, "以强化至当前装备品质的最高等级");
        }
        return;
		
    }

    /// <summary>
    /// Storage path with the same limit check as OnClickStrength1, but the item comes from the
    /// global equipData table by the id in the button name.
    /// </summary>
    public void OnClickStrength2(GameObject go)
    {
        string[] infos = go.name.Split('_');
        int equipId = int.Parse(infos[1]);
        zEquipmentDate equip = Singleton<GsGameData>.Instance.equipData[equipId];
        zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap[equip.code];
        int maxstrengthenlel = Singleton<GsGameData>.Instance.strengthenlimitMap[equipCfg.quality_id];
        if (equip.strengthenlevel < maxstrengthenlel)
        {
            OnClose(gameObject);
            GameObject item = Singleton<UIManager>.Instance.CreateForm(bottomPanel, "equipStrengthPanel", "Prefabs/Equipment/equipment_strength_Panel");
            EquipmentStrength itemScript = item.GetComponent<EquipmentStrength>();
            itemScript.OnInit(equip, memberid);
        }
        else {
            Singleton<UIManager>.Instance.TestShowMessage(transform, "以强化至当前装备品质的最高等级");
        }
        return;
	
	}

	/// <summary>
	/// Closes this popup and opens the selection form for the slot; the local currEquipId, parsed
	/// from the name, hides the field of the same name.
	/// </summary>
	public void OnClickChange(GameObject go)
	{
		string[] infos = go.name.Split ('_');
		int pos = int.Parse (infos[1]);
		int currEquipId =int.Parse( infos[2]);
		OnClose (gameObject);
		GameObject item = Singleton<UIManager>.Instance.CreateForm(bottomPanel,"equipSelectPanel", "Prefabs/Equipment/equip_select_panel");
		EquipmentSelect itemScript = item.GetComponent<EquipmentSelect>();
		itemScript.OnInit(pos, currEquipId, memberid);
	}
	/// <summary>
	/// Only sends the unequip request with the values taken from the button name; the popup stays
	/// open until OnRecvDown closes it.
	/// </summary>
	public void OnClickDown(GameObject go)
	{
		string[] infos = go.name.Split ('_');
		int type = int.Parse (infos[1]);
		int equipId =int.Parse( infos[2]);
		int pos = int.Parse (infos[3]);
		Singleton<GsGameData>.Instance.gamenet.SendUpEquip(type, memberid, equipId, pos);
	}


	/// <summary>
	/// Builds one stat row from the first row prefab: label, base value, then the strengthen bonus
	/// inside a green color tag, which is empty when there is no bonus. Each row goes into textList
	/// so OnDestory can remove it.
	/// </summary>
	private  void AddProText(string str,string pro,string add)
	{
		GameObject  item = null;
		Text    txt = null;

		item = (GameObject)Instantiate(Resources.Load("Prefabs/Equipment/equip_info_item_1"));
		txt = item.transform.Find("text").GetComponent<Text>();
		item.transform.SetParent(contentPanel, false);
		txt.text = str + pro + "<color=#56f42c>" + add + "</color>";
        textList.Add(item);
	}
	/// <summary>
	/// Uses the second row prefab for extra added values, with label and value only and no bonus
	/// part.
	/// </summary>
	private  void AddProText2(string str,string pro)
	{
		GameObject  item = null;
		Text    txt = null;
		
		item = (GameObject)Instantiate(Resources.Load("Prefabs/Equipment/equip_info_item_2"));
		txt = item.transform.Find("text").GetComponent<Text>();
		item.transform.SetParent(contentPanel, false);
		txt.text = str + pro ;
		textList.Add(item);
	}

	/// <summary>
	/// Adds a row for each base stat greater than zero, in a fixed order, then a row for each entry
	/// in addvalueMap; a stat at zero or below gets no row.
	/// </summary>
	private  void ShowInfo(zEquipmentDate equipData)
	{
        Debuger.Log(equipData.id);
		zEquipmentCfg equipConf = Singleton<GsGameData>.Instance.equipCfgMap[equipData.code];
        int strenthlevel = equipData.strengthenlevel;
        if (equipConf.min_attack > 0)
        {      
            if (strenthlevel > 0)
            {
                // The bonus is base × (1.1^level − 1), a 10% gain per level compounded: min_attack
                // 100 at level 2 gives 100 × 0.21 = 21, shown as "(+21)", and level 3 gives 33.1.
                // The ".##" format keeps at most two decimals and drops trailing zeros.
                AddProText("最小攻击:", equipConf.min_attack.ToString(), "(+"+(equipConf.min_attack * (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
                 AddProText("最大攻击:", equipConf.max_attack.ToString(), "(+"+(equipConf.max_attack * (Mathf.Pow(1.1f, (float)strenthlevel) - 1)).ToString(".##")+")");

            }else{
                AddProText("最小攻击:", equipConf.min_attack.ToString(), string.Empty);
                AddProText("最大攻击:", equipConf.max_attack.ToString(), string.Empty);
            }
        }
        if (equipConf.defense > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("防御:", equipConf.defense.ToString(), "(+"+(equipConf.defense * (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                 AddProText("防御:", equipConf.defense.ToString(), string.Empty);
            }
        }
        if (equipConf.hp > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("生命值:", equipConf.hp.ToString(), "(+"+(equipConf.hp * (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                 AddProText("生命值:", equipConf.hp.ToString(), string.Empty);
            }
        }
        if (equipConf.mp > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("内力值:", equipConf.mp.ToString(), "(+"+(equipConf.mp * (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                 AddProText("内力值:", equipConf.mp.ToString(), string.Empty);
            }
        }
        if (equipConf.speed > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("速度:", equipConf.speed.ToString(), "(+"+(equipConf.speed * (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                 AddProText("速度:", equipConf.speed.ToString(), string.Empty);
            }
        }
        if (equipConf.exert > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("发挥:", equipConf.exert.ToString(), "(+"+(equipConf.exert * (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                 AddProText("发挥:", equipConf.exert.ToString(), string.Empty);
            }
        }
        if (equipConf.crit > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("会心:", equipConf.crit.ToString(), "(+"+(equipConf.crit * (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                 AddProText("会心:", equipConf.crit.ToString(), string.Empty);
            }
        }
        if (equipConf.critchance > 0)
        {
            if (strenthlevel > 0)
            {
                // The stored critchance is divided by 1000 and shown with "%", so 1500 shows as
                // "1.5%"; the bonus uses the same scaling with up to three decimals.
                AddProText("会心倍率:", (equipConf.critchance / 1000.0) + "%", "(+"+(equipConf.critchance / 1000f * (Mathf.Pow(1.1f, (float)strenthlevel) - 1)).ToString(".###")+"%)");
            }
            else
            {
                AddProText("会心倍率:", (equipConf.critchance / 1000.0) + "%", string.Empty);
            }
        }
        if (equipConf.hit > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("命中:", equipConf.hit.ToString(), "(+"+(equipConf.hit* (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                 AddProText("命中:", equipConf.hit.ToString(), string.Empty);
            }
        }
        if (equipConf.dodge > 0)
        {
            if(strenthlevel > 0){
            AddProText("闪避:", equipConf.dodge.ToString(), "(+"+(equipConf.dodge* (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                AddProText("闪避:", equipConf.dodge.ToString(), string.Empty);
            }
        }
        if (equipConf.unload > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("卸力:", equipConf.unload.ToString(), "(+"+(equipConf.unload* (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                AddProText("卸力:", equipConf.unload.ToString(), string.Empty);
            }
        }
        if (equipConf.defend_rate > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("防守出招值:", equipConf.defend_rate.ToString(), "(+"+(equipConf.defend_rate* (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                AddProText("防守出招值:", equipConf.defend_rate.ToString(), string.Empty);
            }
        }
        if (equipConf.attack_rate > 0)
        {
            if (strenthlevel > 0)
            {
                AddProText("攻击出招值:", equipConf.attack_rate.ToString(), "(+"+(equipConf.attack_rate* (Mathf.Pow(1.1f,(float)strenthlevel) - 1)).ToString(".##")+")");
            }else{
                AddProText("攻击出招值:", equipConf.attack_rate.ToString(), string.Empty);
            }
        }
        if (equipConf.attack_range > 0)
        {
            // attack_range gets no strengthen bonus; its value is wrapped in GAME_COLOR[1] with a
            // plus sign.
            AddProText("攻击范围(不计算评分)", "<color=" + Singleton<Config>.Instance.GAME_COLOR[1] + ">+" + equipConf.attack_range.ToString() + "</color>", string.Empty);
        }

        // Each added value maps its key to a label; a key missing from this chain keeps an empty
        // label and still gets a row showing just the value.
        foreach (string key in equipData.addvalueMap.Keys)
        {
            string str = string.Empty;
            if (key == "min_attack")
            {
                str = "最小攻击:";
            }
            else if (key == "max_attack")
            {
                str = "最大攻击:";
            }
            else if (key == "hp")
            {
                str = "生命值:";
            }
            else if (key == "mp")
            {
                str = "内力值:";
            }
            else if (key == "speed")
            {
                str = "速度:";
            }
            else if (key == "exert")
            {
                str = "发挥:";
            }
            else if (key == "crit")
            {
                str = "会心:";
            }
            else if (key == "critchance")
            {
                str = "会心倍率:";
            }
            else if (key == "hit")
            {
                str = "命中:";
            }
            else if (key == "dodge")
            {
                str = "闪避:";
            }
            else if (key == "unload")
            {
                str = "卸力:";
            }
            else if (key == "defend_rate")
            {
                str = "防守出招值:";
            }
            else if (key == "attack_rate")
            {
                str = "攻击出招值:";
            }
            else if (key == "defense")
            {
                str = "防御:";
            }
            // The critchance entry gets the same /1000 and "%" formatting as the base stat; other
            // values are printed as they are.
            if (str.Equals("会心倍率:"))
            {
                AddProText2(str, (equipData.addvalueMap[key] / 1000.0) + "%");
            }
            else {
                AddProText2(str, equipData.addvalueMap[key] + "");
            }
		}
	}

    /// <summary>
    /// Toggles the lock on the icon's item: the request is sent, the local locked flag flips
    /// between 0 and 1 without waiting for a reply, the icon badge is redrawn and the owning panel
    /// is asked to refresh that item.
    /// </summary>
    public void OnClickLock1(GameObject go)
    {
        string[] infos = go.name.Split('_');
        
        // Worn items are found through the member's slot at infos[1] and refresh the character
        // panel by position; stored items use the id at infos[2] and refresh the storage panel by
        // id.
        if (isUsed)
        {
            zEquipmentDate equipment = Singleton<GsGameData>.Instance.memberMap[memberid].equipMap[int.Parse(infos[1])];
            int equipId = equipment.id;
            Singleton<GsGameData>.Instance.gamenet.SendLockOrUnLockEquip(equipId);
            if (equipment.locked == 1)
            {
                equipment.locked = 0;
            }
            else {
                equipment.locked = 1;
            }
            go.GetComponent<GsGameItem>().showLockImg(equipment.locked, true);
            PlayerProperty propertyScript = GameObject.Find("juese_panel").GetComponent<PlayerProperty>();
            propertyScript.unLcokEuipment(int.Parse(infos[1]));
        }
        else
        {
            Singleton<GsGameData>.Instance.gamenet.SendLockOrUnLockEquip(int.Parse(infos[2]));
            zEquipmentDate equipment = Singleton<GsGameData>.Instance.equipData[int.Parse(infos[2])];
            if (equipment.locked == 0)
            {
                equipment.locked = 1;
            }
            else
            {
                equipment.locked = 0;
            }
            go.GetComponent<GsGameItem>().showLockImg(equipment.locked, true);

            cangkuPanel = GameObject.Find("cangku_panel").transform;
            PlayerStorage cangkuscript = cangkuPanel.GetComponent<PlayerStorage>();
            cangkuscript.unLcokEuipment(int.Parse(infos[2]));
        }
    }
    void Update()
    {
		
	}

    /// <summary>
    /// Destroys every stat row made by AddProText and AddProText2, then clears the list and drops
    /// it.
    /// </summary>
    public override void OnDestory()
    {
        for (int i = 0; i < textList.Count; i++)
        {
            Destroy(textList[i]);
        }
        textList.Clear();
        textList = null;
    }

    /// <summary>
    /// Closes the popup, since OnClickDown leaves it open after sending its request.
    /// </summary>
    public void OnRecvDown()
    {
        OnClose(gameObject);
    }
}
