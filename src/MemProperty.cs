/*
 * Fills one member's detail panel from the shared memberMap and handles its close and delete
 * buttons. Awake must run before OnInit, because OnInit writes into the Text fields and the button
 * that Awake caches. OnInit writes each stat, the comma-joined names of type 1 skills and a new
 * head icon, and tags the delete button's name with the member id. OnDelete reads that id back
 * from the name, opens a delete panel for it and closes this one. OnClose destroys the head icon
 * and then the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using Assets.Scripts.Game.Framework;
using DG.Tweening;

public class MemProperty : MonoBehaviour
{
	private Transform bottomPanel;
	private Transform myParentPanel;
	private Button btClose;
	private Text membername;
	private Text combatText;
	private Text hp;
	private Text mp;
	private Text gen_gu;    //根骨
	private Text shen_fa;
	private Text nei_gong;
	private Text strength;
	private Text max_atk;
	private Text min_atk;
	private Text defense;
	private Text crit;    //会心
	private Text critchance;
	private Text unload; 
	private Text exert;
	private Text hit;
	private Text dodge;
	private Text speed;
	private Text attack_rate;
	private Text defend_rate;
	private Text skilltext;
	private Button btnDelete;

	private Transform headParent;
	private GameObject head;
	// Use this for initialization
	void Start ()
	{
		
	}
	public void OnInit(int id) {
		
		// An id that is missing from memberMap leaves every field as the prefab set it, and no
		// head is created.
		if (Singleton<GsGameData>.Instance.memberMap.ContainsKey(id)) {
			zMember member = Singleton<GsGameData>.Instance.memberMap [id];
			// The id travels in the button name: "btndelete" becomes "btndelete_42", which
			// OnDelete splits on '_' to read 42 at index 1. A second OnInit appends again, but
			// index 1 still holds the first id.
			btnDelete.name = btnDelete.name + "_" + member.id; 
			//侠士名
			membername.text = member.nickname + ": LV" + member.level;
			combatText.text = "战斗力:" + member.combat;
			//生命
			hp.text = "生命:" + member.hp;
			//内力
			mp.text = "内力:" + member.mp;
			//根骨
			gen_gu.text = "根骨:" + member.gengu_points;
			//身法
			shen_fa.text = "身法:" + member.shenfa_points;
			//内功
			nei_gong.text = "内功:" + member.neigong_points;
			//力道
			strength.text = "力道:" + member.lidao_points;
			
			max_atk.text = "最大攻击:" + member.max_attack;
			min_atk.text = "最小攻击:" + member.min_attack;
			//防御力
			defense.text = "防御力:" + member.defense;
			//会心
			crit.text = "会心:" + member.crit;
			// The stored value is divided by 1000 before the percent sign is added, with no base
			// added, so 50000 shows as 50%.
			critchance.text = "会心倍率:" + (member.critchance / 1000) + "%";
			//卸力
			unload.text = "卸力:" + member.unload;
			//发挥
			exert.text = "发挥:" + member.exert;
			//命中
			hit.text = "命中:" + member.hit;
			//闪避
			dodge.text = "闪避:" + member.dodge;
			//速度
			speed.text = "速度:" + member.speed;
			//攻击出招值
			attack_rate.text = "攻击出招值:" + member.attack_rate;
			defend_rate.text = "防守出招值:" + member.defend_rate;
			
			StringBuilder sb = new StringBuilder ();
			// first records whether a name has been written yet, so commas go only between names:
			// two type 1 skills A and B give "A,B". Skills of type 2 or any other type add
			// nothing.
			int first = 0;
			for (int i = 0; i < member.skillList.Count; i++) {
				zSkill skill = member.skillList [i];
				if (skill.skilltype == 1) {
					if (first == 0) {
						sb.Append (Singleton<GsGameData>.Instance.skillCfgMap_1 [skill.code].name);
						first = 1;
					} else {
						sb.Append ("," + Singleton<GsGameData>.Instance.skillCfgMap_1 [skill.code].name);
					}
				} else if (skill.skilltype == 2) {
				}
			}
			skilltext.text = sb.ToString ();
			
			// Each OnInit creates a new head; only the latest one is kept in head, and that is the
			// one OnClose destroys.
			head = Instantiate (Resources.Load ("Prefabs/head")) as GameObject;
			head.GetComponent<sHeadIcon> ().SetHeadImg (member.mHead, false);
			head.transform.SetParent (headParent, false);
		}
	}
	void Awake () {
		myParentPanel = this.transform;
		bottomPanel = GameObject.Find("bottomCanvas").transform;
		btClose = myParentPanel.Find("btn_close").GetComponent<Button>();
		membername = myParentPanel.Find("name/name_text").GetComponent<Text>();
		combatText = myParentPanel.Find("combat/val_text").GetComponent<Text>();
		hp = myParentPanel.Find("scrollPanel/scrollView/content/hp/val_text").GetComponent<Text>();
		mp = myParentPanel.Find("scrollPanel/scrollView/content/internal_force_value/val_text").GetComponent<Text>();
		gen_gu = myParentPanel.Find("scrollPanel/scrollView/content/root_bone/val_text").GetComponent<Text>();
		shen_fa = myParentPanel.Find("scrollPanel/scrollView/content/body_methods/val_text").GetComponent<Text>();
		nei_gong = myParentPanel.Find("scrollPanel/scrollView/content/internal_work/val_text").GetComponent<Text>();
		strength = myParentPanel.Find("scrollPanel/scrollView/content/strength/val_text").GetComponent<Text>();
		
		max_atk = myParentPanel.Find("scrollPanel/scrollView/content/max_atk/val_text").GetComponent<Text>();
		min_atk = myParentPanel.Find("scrollPanel/scrollView/content/min_atk/val_text").GetComponent<Text>();
		defense = myParentPanel.Find("scrollPanel/scrollView/content/defense/val_text").GetComponent<Text>();
		
		crit = myParentPanel.Find("scrollPanel/scrollView/content/knowing/val_text").GetComponent<Text>();
		critchance = myParentPanel.Find("scrollPanel/scrollView/content/knowing_rat/val_text").GetComponent<Text>();
		unload = myParentPanel.Find("scrollPanel/scrollView/content/unforce/val_text").GetComponent<Text>();
		exert = myParentPanel.Find("scrollPanel/scrollView/content/play/val_text").GetComponent<Text>();
		hit = myParentPanel.Find("scrollPanel/scrollView/content/hit/val_text").GetComponent<Text>();
		dodge = myParentPanel.Find("scrollPanel/scrollView/content/dodge/val_text").GetComponent<Text>();
		
		speed = myParentPanel.Find("scrollPanel/scrollView/content/speed/val_text").GetComponent<Text>();
		attack_rate = myParentPanel.Find("scrollPanel/scrollView/content/wg_rat/val_text").GetComponent<Text>();
		defend_rate = myParentPanel.Find("scrollPanel/scrollView/content/ng_rat/val_text").GetComponent<Text>();
		
		skilltext = myParentPanel.Find("skillPanel/scrollView/content/Text").GetComponent<Text>();
		
		btnDelete = myParentPanel.Find("btndelete").GetComponent<Button>();

		headParent = myParentPanel.Find ("head");

		EventTriggerListener.Get (btnDelete.gameObject).onClick = OnDelete;

		EventTriggerListener.Get(btClose.gameObject).onClick = OnClose;
	}
	public void OnDelete(GameObject go){
		
		// Relies on the name that OnInit set; without it the split yields one element and index 1
		// is out of range.
		string[] tempDatas = go.name.Split ('_');
		GameObject obj = Instantiate (Resources.Load("Prefabs/cangku/memtips_panel")) as GameObject;
		obj.transform.SetParent(bottomPanel,false);
		MemDelete component = obj.GetComponent<MemDelete> ();
		component.Init (int.Parse (tempDatas [1]));


		// The delete panel is parented to bottomCanvas rather than to this panel, so destroying
		// this panel does not remove it.
		OnClose(go);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnClose(GameObject go){


		Destroy (head);
		Destroy (gameObject);
	}

}
