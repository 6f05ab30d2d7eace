/*
 * Fills the detailed member panel, either from a zMember directly or by id from memberMap, and
 * handles close and the optional delete (hide) action. The base attributes shown include the
 * member's lianti bonus, and a new head icon shows the face, reincarnation and life background.
 * When the panel is opened with isCangku, the delete button's name carries the member id. OnDelete
 * reads that id into memberID, which DelMember later sends, so OnDelete must run before DelMember.
 * A config flag decides whether deleting first goes through a tips panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using DG.Tweening;

public class MoreProperty :GsUIForm
{
	private Transform bottomPanel;
	private Button btClose;
	private Button btDelete;

	private Text membername;
	private Text memberlv;
	private Text combatText;
	private Text hp;
	private Text mp;
	private Text gen_gu;    //根骨
	private Text shen_fa;
	private Text nei_gong;
	private Text strength;
	private Text max_atk;
	private Text defense;
	private Text crit;    //会心
	private Text critchance;
	private Text unload;  //卸力
	private Text exert;   //发挥
	private Text hit;   //命中
	private Text dodge;
	private Text speed;
	private Text attack_rate;
	private Text defend_rate;
	
	private Transform headParent;
	private int memberID;
	private GameObject head;
	public MoreProperty (){
	}
	// Use this for initialization
	void Start(){
		
	}
	
	public void initByMember(zMember member) {
		//侠士名
		membername.text = member.nickname;
		memberlv.text = member.level.ToString ();
		// Each base stat below adds its lianti slot (3 root bone, 1 body method, 2 internal work,
		// 0 strength): gengu_points 30 with lianti_points[3] 5 shows 35.
		combatText.text = member.combat + "";
		//生命
		hp.text =  member.hp + "";
		//内力
		mp.text = member.mp + "";
		//根骨
		gen_gu.text = "根骨:" + (member.gengu_points+member.lianti_points[3]) ;
		//身法
		shen_fa.text = "身法:" + (member.shenfa_points+member.lianti_points[1]) ;
		//内功
		nei_gong.text = "内功:" + (member.neigong_points+member.lianti_points[2]) ;
		//力道
		strength.text = "力道:" + (member.lidao_points+member.lianti_points[0]) ;
	
		// Attack is shown as a range with min first: min 10 and max 20 give "攻击力:10 - 20".
		max_atk.text = "攻击力:"+member.min_attack+" - "+member.max_attack;

		//防御力
		defense.text = "防御力:" + member.defense ;
		//会心
		crit.text = "会心:" + member.crit ;
		// 100 is added after dividing by 1000, so a critchance of 50000 shows as 150%.
		critchance.text = "会心倍率:" + (member.critchance/1000 + 100)+"%";
		//卸力
		unload.text = "卸力:" + member.unload ;
		//发挥
		exert.text = "发挥:" + member.exert ;
		//命中
		hit.text = "命中:" + member.hit ;
		//闪避
		dodge.text = "闪避:" + member.dodge ;
		//速度
		speed.text = "速度:" + member.speed ;
		//攻击出招值
		attack_rate.text = "攻击出招值:" + member.attack_rate;
		defend_rate.text = "防守出招值:" + member.defend_rate;


			
		// Each call makes a new head under headParent and keeps only the latest in head, which
		// OnDestory destroys.
		head = Instantiate (Resources.Load ("Prefabs/head")) as GameObject;
		sHeadIcon component = head.GetComponent<sHeadIcon> ();
		component.SetHeadImg (member.mHead, false);
		component.setRan (member.reincarnation);
		component.setHeadBg (member.life);
			
		head.transform.SetParent (headParent, false);
	}
	
	
	public void OnInit(int id,bool isCangku = false) {
		
		// An unknown id does nothing and leaves the delete button untouched.
		if (Singleton<GsGameData>.Instance.memberMap.ContainsKey(id)) {
			zMember member = Singleton<GsGameData>.Instance.memberMap [id];
			initByMember(member);
			if(isCangku){
				// The id is added to the name for OnDelete to parse. The button is shown only when
				// isCangku is set and the member has place 0; in every other case its active state
				// stays as it was.
				btDelete.gameObject.name = btDelete.gameObject.name + "_" + id;
				if(member.place == 0){
					btDelete.gameObject.SetActive(true);
				}
			}

		}
	}

	public override void Awake () {
		myParentPanel = this.transform;
		bottomPanel = GameObject.Find("bottomCanvas").transform;
		btClose = myParentPanel.Find("btn_close").GetComponent<Button>();
		btDelete = myParentPanel.Find("btn_delete").GetComponent<Button>();
		
		membername = myParentPanel.Find("name_text").GetComponent<Text>();
		memberlv = myParentPanel.Find("lv_text").GetComponent<Text>();
		combatText = myParentPanel.Find("combat/combat_text").GetComponent<Text>();
		hp = myParentPanel.Find("hp/val_text").GetComponent<Text>();
		mp = myParentPanel.Find("internal_force_value/val_text").GetComponent<Text>();
		gen_gu = myParentPanel.Find("scrollPanel/scrollView/content/bg1/root_bone/val_text").GetComponent<Text>();
		shen_fa = myParentPanel.Find("scrollPanel/scrollView/content/bg1/body_methods/val_text").GetComponent<Text>();
		nei_gong = myParentPanel.Find("scrollPanel/scrollView/content/bg2/internal_work/val_text").GetComponent<Text>();
		strength = myParentPanel.Find("scrollPanel/scrollView/content/bg2/strength/val_text").GetComponent<Text>();
		
		max_atk = myParentPanel.Find("scrollPanel/scrollView/content/bg0/max_atk/val_text").GetComponent<Text>();

		unload = myParentPanel.Find("scrollPanel/scrollView/content/bg3/unforce/val_text").GetComponent<Text>();
		defense = myParentPanel.Find("scrollPanel/scrollView/content/bg3/defense/val_text").GetComponent<Text>();
		
		crit = myParentPanel.Find("scrollPanel/scrollView/content/bg6/knowing/val_text").GetComponent<Text>();
		critchance = myParentPanel.Find("scrollPanel/scrollView/content/bg9/knowing_rat/val_text").GetComponent<Text>();

		exert = myParentPanel.Find("scrollPanel/scrollView/content/bg4/play/val_text").GetComponent<Text>();
		hit = myParentPanel.Find("scrollPanel/scrollView/content/bg4/hit/val_text").GetComponent<Text>();
		dodge = myParentPanel.Find("scrollPanel/scrollView/content/bg5/dodge/val_text").GetComponent<Text>();
		
		speed = myParentPanel.Find("scrollPanel/scrollView/content/bg5/speed/val_text").GetComponent<Text>();
		attack_rate = myParentPanel.Find("scrollPanel/scrollView/content/bg7/wg_rat/val_text").GetComponent<Text>();
		defend_rate = myParentPanel.Find("scrollPanel/scrollView/content/bg8/ng_rat/val_text").GetComponent<Text>();
		

		
		headParent = myParentPanel.Find ("head");
		
		EventTriggerListener.Get(btClose.gameObject).onClick = OnClose;
		EventTriggerListener.Get (btDelete.gameObject).onClick = OnDelete;
	}
	public void OnDelete(GameObject go){

		string[] tempDatas = go.name.Split ('_');

		// The name is split on '_', so "btn_delete" plus "_42" gives ["btn","delete","42"] and
		// index 2 is the id. OnInit must have run with isCangku for this to parse.
		memberID = int.Parse (tempDatas [2]);

		// With Tips_DelMember set, DelMember is handed to the tips panel as its callback;
		// otherwise it runs at once.
		if (Singleton<Config>.Instance.Tips_DelMember) {
			
			
			GameObject obj = Instantiate (Resources.Load("Prefabs/Base/tips_panel")) as GameObject;
			obj.transform.SetParent(bottomPanel,false);
			TipsPanel component = obj.GetComponent<TipsPanel> ();
			component.onInit (TipsPanel.TipPanel.DelMember, DelMember,0,string.Empty);

		} else {
			DelMember();
		}

	
	}
	public void DelMember(){
	
		// Uses the memberID stored by OnDelete, and closes the panel right after sending without
		// waiting for a reply.
		Singleton<GsGameData>.Instance.gamenet.SendHidePlayerMember(memberID);

	
		OnClose(gameObject);
	}

	public override  void OnDestory(){
		Debuger.Log ("myFormOnDestory");
		base.OnDestory ();
		Destroy (head);
	}
}
