/*
 * Shows one piece of equipment and lets the player raise its strengthening level. OnInit stores
 * the record, its config and the member, and draws the name, score and icon. ShowInfo then lists
 * the base stats with the bonus for the current level, plus the extra values from addvalueMap.
 * showStrenthen shows the stone and silver cost and the target level for the next step.
 * OnStrengthen checks owned stones and silver against those costs and sends the request with
 * completeStrengthen as the callback, which redraws everything from the same equipData reference.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using System.Collections.Generic;
using DG.Tweening;



public class EquipmentStrength:GsUIForm
{
	private Button btnClose;
	private Transform iconPanel;
	private Text equipName;
	private Text equipScore;
	private Button btnStrengthen;
	private Transform contentPanel;
	private Transform contentPanel2;
	/// <summary>
	/// Stat rows created by AddProText and AddProText2. DestroyText empties this list before
	/// ShowInfo runs again.
	/// </summary>
	private List<GameObject> textList;

	private Transform btnPanel;

	private Transform bottomPanel;
	private Transform cangkuPanel;

	public int currEquipId;
	/// <summary>
	/// Cost of the next level. showStrenthen fills these values and OnStrengthen checks against
	/// them; they stay 0 until a matching strengthen entry is found.
	/// </summary>
	private int stoneCfgnum = 0;
	private int silverCfgnum = 0;
	/// <summary>
	/// Slot of the equipment, taken from its config and sent with the strengthen request.
	/// </summary>
	private int currEquipPos;
	private zEquipmentDate equipData;

	private zEquipmentCfg equipCfg;
    private int memberid;

	void Start()
	{

	}

	public  override void Awake ()
	{
		myParentPanel = this.transform;

		bottomPanel = GameObject.Find("bottomCanvas").transform;


		btnClose = myParentPanel.Find("btn_close").GetComponent<Button>();
		EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;

		equipName = myParentPanel.Find ("equipment_name").GetComponent<Text> ();
		equipScore = myParentPanel.Find ("score").GetComponent<Text> ();
		iconPanel = myParentPanel.Find ("equipment_panel/iconPanel");

		contentPanel = myParentPanel.Find ("contentbg/scrollView/content");
		contentPanel2 = myParentPanel.Find ("contentbg2");

		btnStrengthen = myParentPanel.Find ("btn_strengthen").GetComponent<Button> ();

	}

    /// <summary>
    /// Must run after Awake, which resolves the Text and Transform fields used here. Each call adds
    /// another icon under iconPanel and reassigns the button handler.
    /// </summary>
    public void OnInit(zEquipmentDate equipData,int memberid)
	{
        this.memberid = memberid;
		this.equipData = equipData;
		currEquipId = equipData.id;
		currEquipPos = Singleton<GsGameData>.Instance.equipCfgMap [equipData.code].pos;

		textList = new List<GameObject> ();
		equipCfg = Singleton<GsGameData>.Instance.equipCfgMap [equipData.code];

        // The (+n) suffix appears only at level 1 and above. GAME_COLOR is indexed from quality_id
        // - 1.
        if (equipData.strengthenlevel >0)
        {
            equipName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[equipCfg.quality_id - 1] + ">" + equipCfg.name +" (+"+equipData.strengthenlevel+")"+ "</color>";
        }
        else
        {
            equipName.text = "<color=" + Singleton<Config>.Instance.GAME_COLOR[equipCfg.quality_id - 1] + ">" + equipCfg.name + "</color>";
        }

		equipScore.text = "评分:"+equipData.grade;

		GameObject iconItem = Instantiate(Resources.Load("Prefabs/IconItem")) as GameObject;
		iconItem.transform.SetParent(iconPanel,false);
		GsGameItem gsItem = iconItem.GetComponent<GsGameItem> ();
		gsItem.OnInit (GsGameItem.ICON_TYPE.EQUIP, string.Empty, equipCfg.icon, equipCfg.quality_id, equipData.locked, GsGameItem.BOX_TYPE.BOX, string.Empty, false);


		EventTriggerListener.Get(btnStrengthen.gameObject).onClick = OnStrengthen;


		ShowInfo ();
		showStrenthen ();

	}

	/// <summary>
	/// Scans every strengthen entry for the equipment's quality at the next level. If several
	/// entries match, the last one wins; if none match, the previous costs stay. Example: quality 3
	/// at level 2 uses the entry with quality_id 3 and level 3.
	/// </summary>
	private void showStrenthen()
	{
		foreach(zStrengthen strengthen in Singleton<GsGameData>.Instance.strengthenList)
		{
			if(strengthen.quality_id == equipCfg.quality_id && strengthen.level == equipData.strengthenlevel+1)
			{
				stoneCfgnum = strengthen.stonenum;
				silverCfgnum = strengthen.silver;
			}
		}
		Text stone = contentPanel2.Find ("stone/text").GetComponent<Text> ();
		stone.text = this.stoneCfgnum.ToString();

		Text silver = contentPanel2.Find ("silver/text").GetComponent<Text> ();
		silver.text = this.silverCfgnum.ToString();

		Text level = contentPanel2.Find ("strenge/text").GetComponent<Text> ();
		level.text = (equipData.strengthenlevel+1).ToString();


	}

	//属性字体模型
	private void AddProText(string str,string pro,string add)
	{
		// The base value is shown in the default colour and the add text in green after it. An
		// empty add string leaves an empty colour tag. Each row is recorded in textList so it can
		// be destroyed later.
		GameObject _obj = null;

		Text _text = null;

		_obj 	= Instantiate(Resources.Load("Prefabs/Equipment/equip_info_item_1")) as GameObject;

		_text = _obj.transform.Find ("text").GetComponent<Text> ();

		_obj.transform.SetParent(contentPanel,false);

		_text.text = str+pro+"<color=#06ED36FF>"+add+"</color>";

		textList.Add (_obj);
	}


	/// <summary>
	/// Same row without a bonus part, built from the second row prefab. It is used for the
	/// addvalueMap entries.
	/// </summary>
	private void AddProText2(string str,string pro)
	{
		GameObject _obj = null;

		Text _text = null;

		_obj 	= Instantiate(Resources.Load("Prefabs/Equipment/equip_info_item_2")) as GameObject;

		_text = _obj.transform.Find ("text").GetComponent<Text> ();

		_obj.transform.SetParent(contentPanel,false);

		_text.text = str+pro;

		textList.Add (_obj);
	}




	/// <summary>
	/// The bonus for level L is base × (1.1^L − 1), shown next to the unchanged base. Example:
	/// min_attack 100 at level 2 gives 100 × 0.21 = 21, shown as (+21). The '.##' format drops a
	/// leading zero, so a value of 3 at level 1 shows (+.3). A stat of 0 or less gets no row.
	/// </summary>
	private void ShowInfo()
	{
        Debuger.Log(equipData.id);
        // This local shadows the equipCfg field but reads the same config entry.
        zEquipmentCfg equipCfg = Singleton<GsGameData>.Instance.equipCfgMap [equipData.code];

		int level = equipData.strengthenlevel;

		if(equipCfg.min_attack > 0){

			if(level > 0)
            {
				AddProText ("最小攻击:", equipCfg.min_attack.ToString(), "(+"+(equipCfg.min_attack * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
				AddProText ("最大攻击:", equipCfg.max_attack.ToString(), "(+"+(equipCfg.max_attack * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
			}
			else{
				AddProText ("最小攻击:", equipCfg.min_attack.ToString(),string.Empty);
				AddProText ("最大攻击:", equipCfg.max_attack.ToString(),string.Empty);

			}
		}
		if(equipCfg.defense > 0){
			if(level > 0){
				AddProText ("防御:", equipCfg.defense.ToString(), "(+"+(equipCfg.defense * ( Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
			}
			else{
				AddProText ("防御:", equipCfg.defense.ToString(),string.Empty);
			}
		}
		if(equipCfg.hp > 0){
			if (level > 0){
				AddProText ("生命值:", equipCfg.hp.ToString(),"(+"+(equipCfg.hp * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
			}
			else{
				AddProText ("生命值:", equipCfg.hp.ToString(),string.Empty);
			}
		}
		if(equipCfg.mp > 0){
			if (level > 0){
				AddProText ("内力值:", equipCfg.mp.ToString(), "(+"+(equipCfg.mp * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
			}
			else{
				AddProText ("内力值:", equipCfg.mp.ToString(),string.Empty);
			}
		}
		if(equipCfg.speed > 0){
			if(level > 0){
				AddProText ("速度:",equipCfg.speed.ToString(), "(+"+(equipCfg.speed * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
			}
			else{
				AddProText ("速度:",equipCfg.speed.ToString(),string.Empty );
			}
		}
		if(equipCfg.exert > 0){
			if(level > 0){
				AddProText ("发挥:", equipCfg.exert.ToString(), "(+"+(equipCfg.exert * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
			}
			else{
				AddProText ("发挥:", equipCfg.exert.ToString(),string.Empty );
			}
		}
		if(equipCfg.crit > 0){			
			if(level > 0){
				AddProText ("会心:", equipCfg.crit.ToString(), "(+"+(equipCfg.crit * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
			}
			else{
				AddProText ("会心:", equipCfg.crit.ToString(),string.Empty );
			}
		}
		if(equipCfg.critchance > 0){			
			if(level > 0){
				// critchance is divided by 1000 and shown as a percent, with up to three decimals
				// in the bonus. Example: 1500 at level 1 shows 1.5% (+.15%).
				AddProText ("会心倍率:",equipCfg.critchance/1000d + "%", "(+"+(equipCfg.critchance/1000d * (Mathf.Pow(1.1f,level) - 1)).ToString(".###")+"%)");
			}
			else{
				AddProText ("会心倍率:",equipCfg.critchance/1000d +"%", string.Empty);
			}
		}
		if(equipCfg.hit > 0){			
			if(level > 0){
				AddProText ("命中:",equipCfg.hit.ToString(), "(+"+(equipCfg.hit * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")" );
			}
			else{
				AddProText ("命中:",equipCfg.hit.ToString(),string.Empty );
			}
		}
		if(equipCfg.dodge > 0){			
			if(level > 0){
				AddProText ("闪避:",equipCfg.dodge.ToString(), "(+"+(equipCfg.dodge * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")" );
			}
			else{
				AddProText ("闪避:",equipCfg.dodge.ToString(), string.Empty);
			}
		}		
		if(equipCfg.unload > 0){			
			if(level > 0){
				AddProText ("卸力:",equipCfg.unload.ToString(), "(+"+(equipCfg.unload * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")");
			}
			else{
				AddProText ("卸力:",equipCfg.unload.ToString(),string.Empty );
			}
		}
		if(equipCfg.defend_rate > 0){			
			if(level > 0){
				AddProText ("内功发动几率:",equipCfg.defend_rate.ToString(), "(+"+(equipCfg.defend_rate * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")" );
			}
			else{
				AddProText ("内功发动几率:",equipCfg.defend_rate.ToString(),string.Empty );
			}
		}
		if(equipCfg.attack_rate > 0){			
			if(level > 0){
				AddProText ("外功发动几率:",equipCfg.attack_rate.ToString(), "(+"+(equipCfg.attack_rate * (Mathf.Pow(1.1f,level) - 1)).ToString(".##")+")" );
			}
			else{
				AddProText ("外功发动几率:",equipCfg.attack_rate.ToString(),string.Empty );
			}
		}
		// Attack range is listed without any strengthening bonus.
		if(equipCfg.attack_range > 0){			
			AddProText ("攻击范围:",equipCfg.attack_range.ToString(),string.Empty );
		}
        // Extra values are listed after the base stats with their raw number. A key not matched
        // below leaves the label empty but still adds a row.
        foreach (string str in equipData.addvalueMap.Keys)
        {
			string key = string.Empty;
             if(str == "min_attack")
            {
                key = "最小攻击:";
            }
            else if (str == "max_attack")
            {
                key = "最大攻击:";
            }
            else if (str == "hp")
            {
                key = "生命值:";
            }
            else if (str == "mp")
            {
                key = "内力值:";
            }
            else if (str == "speed")
            {
                key = "速度:";
            }
            else if (str == "exert")
            {
                key = "发挥:";
            }
            else if (str == "crit")
            {
                key = "会心:";
            }
            else if (str == "critchance")
            {
                key = "会心倍率:";
            }
            else if (str == "hit")
            {
                key = "命中:";
            }
            else if (str == "dodge")
            {
                key = "闪避:";
            }
            else if (str == "unload")
            {
                key = "卸力:";
            }
            else if (str == "defend_rate")
            {
                key = "内功发动几率:";
            }
            else if (str == "attack_rate")
            {
                key = "外功发动几率:";
            }
            else if (str == "defense")
            {
                key = "防御:";
            }
            else if (str == "attack_range")
            {
                key = "攻击范围:";
            }
            
			// Only the critchance entry is divided by 1000 into a percent, matching the base-stat
			// display.
			if(key.Equals("会心倍率:")){
				AddProText2 (key, equipData.addvalueMap[str] / 1000d + "%");
			}
			else{
				AddProText2 (key, equipData.addvalueMap[str].ToString ());
			}
        } 			
	}


	//强化按钮调用
	public void OnStrengthen(GameObject go)
	{
		// Sums num across every prop entry with this code, so stones split over several stacks
		// count together.
		int stonenum = 0;
		for (int i = 0; i < Singleton<GsGameData>.Instance.propList.Count; i++) 
		{
			if (Singleton<GsGameData>.Instance.propList [i].code == 260125) {
				stonenum += Singleton<GsGameData>.Instance.propList [i].num;
			}
		}
		// Stones are checked before silver, so only one shortage message appears even when both
		// are short.
		if(stonenum < this.stoneCfgnum){
			Singleton<UIManager>.Instance.ShowMessage ("强化石数量不足");
			return;
		}
		if(Singleton<GsGameData>.Instance.GameProperty.GetIntValue("silver") < this.silverCfgnum){
			Singleton<UIManager>.Instance.ShowMessage ("银两不足");
			return;
		}

       // The request carries the silver cost and the slot, with completeStrengthen as the
       // callback. The costs are the ones last computed by showStrenthen.
       Singleton<GsGameData>.Instance.gamenet.SendStrengthenEquipment (currEquipId,memberid,this.silverCfgnum,currEquipPos,completeStrengthen);
	}


	/// <summary>
	/// Redraws from the equipData reference stored in OnInit, so the new level and score appear
	/// only if that object holds them when this runs. Old rows are destroyed before ShowInfo adds
	/// new ones; otherwise every stat row would appear twice.
	/// </summary>
	private void completeStrengthen()
	{
		equipName.text =  "<color=" + Singleton<Config>.Instance.GAME_COLOR [equipCfg.quality_id - 1] + ">" + equipCfg.name + " (+"+equipData.strengthenlevel+")" + "</color>";
		equipScore.text = "评分:"+equipData.grade;
		DestroyText ();
		ShowInfo ();
		showStrenthen ();
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame. Clearing the list now lets ShowInfo refill it
	/// straight away.
	/// </summary>
	private void DestroyText()
	{
		for(int i=0;i<textList.Count;i++){
			Destroy (textList[i]);
		}
		textList.Clear ();
	}


	void Update () {
		
	}

	/// <summary>
	/// Only drops the row references; the row objects themselves are not destroyed here.
	/// </summary>
	public  override void OnDestory ()
	{
		textList.Clear ();
		textList = null;
	}

}
