/*
 * Drives the on-screen token for one combatant on a grid battle board. One of the three init
 * methods places it, fills its state and sets its name, portrait and background. Later calls
 * change the hp and mp bars by scaling them and play DOTween animations for attacks, hits, dodges,
 * skills, floating numbers and buff icons. Most animation methods take a TweenCallback that runs
 * when the animation ends, so a caller can chain the steps of a turn. Awake must run before any
 * init method, because the init methods use the child transforms and the "head" object that Awake
 * creates.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Assets.Scripts.Game.Framework;
using Assets.Scripts.Game;
using LitJson;
using System.Collections.Generic;

public class GsAttackMember:MonoBehaviour
{
	/// <summary>
	/// Background sprites for enemies, chosen by enemy type: index 2 for type 3, index 1 for type 2
	/// and index 0 for any other type.
	/// </summary>
	public Sprite[] enemy_bg;
	/// <summary>
	/// Background sprites for players, chosen by life: index 0 for life 1 and index 2 for life 3.
	/// Any other life keeps the prefab's own background.
	/// </summary>
	public Sprite[] player_bg;
	/// <summary>
	/// Maximum hp and mp, the divisors for the bar scales; currHp and currMp hold the values now
	/// shown.
	/// </summary>
	private int hp;
	private int mp;
	private int currHp;
	private int currMp;
	private RectTransform rectTrans;
	private Transform myParent;
	private Transform myHp;
	private Transform myMp;
	private Text myName;
	private Transform buffPanel;
	private Transform skillPanel;
	private Transform numPanel;
	private Transform headPanel;
	private GameObject skillObj;
	public int x;
	public int y;
	private int id;
	private int NoId;
	private int orgId;
	private bool isBeingbeaten;
	private float moveSpeed = 0.5f;
	private float[] distanceTime = new float[] {5f,2f,1f,1f,0.2f,0.2f};
	private float lastTime;
	private int beingIndex;
	/// <summary>
	/// One icon object per buff id, so a buff already shown is not added a second time.
	/// </summary>
	private Dictionary<int,GameObject> buffMap = new Dictionary<int,GameObject>();
	private float lastPosX;
	private float lastPosY;
	/// <summary>
	/// The sibling index taken at Start. OnReductionComplete restores it after OnReduction has
	/// moved this token to the top of the draw order.
	/// </summary>
	private int orderId;
	void Start()
	{
		orderId=this.transform.GetSiblingIndex();
	}

	void Awake ()
	{
		myParent = transform;
		myHp = myParent.Find("hp");
		myMp = myParent.Find("mp");
		myName = myParent.Find("name").GetComponent<Text>();
		buffPanel = myParent.Find("buffPanel");
		skillPanel = myParent.Find("skillPanel");
		numPanel = myParent.Find("hpNumPanel");
		headPanel = myParent.Find("headPanel");

		// The head object is found later by the name "head", so the name set here has to stay
		// "head".
		GameObject head = Instantiate(Resources.Load("Prefabs/head")) as GameObject;
		head.transform.SetParent(headPanel, false);
		head.name = "head";
	}

	public void OnInit (Transform parent, zTerm term)
	{
		this.transform.SetParent(parent,false);
		rectTrans=this.gameObject.GetComponent<RectTransform>();
		// Each grid cell is 200 units wide and y runs downward. For example, x 2 and y 1 give the
		// position (540, -340).
		this.rectTrans.anchoredPosition = new Vector2(140 + term.x * 200, -140 - term.y * 200);
		this.x = term.x;
		this.y = term.y;
		id = term.code;
		hp = term.hp;
		mp = term.mp;
		currHp = term.hp;
		currMp = term.mp;
		NoId = term.No;
		
		if (term.type != "conf_enemy") {
			
			// A term that is not an enemy is treated as a player and looked up by its code in
			// memberMap.
			zMember player = Singleton<GsGameData>.Instance.memberMap [term.code];
			OnInitMyHead (player.mHead);
			SetName(player.nickname);
			if(player.life==1){
				myParent.Find ("bg").GetComponent<Image> ().sprite = player_bg [0];
			}else if(player.life==3){
				myParent.Find ("bg").GetComponent<Image> ().sprite = player_bg [2];
			}

		} 
		else {
            


			OnInitMyHead (null);
			zEnemyCfg enemy = Singleton<GsGameData>.Instance.enemyCfgMap [term.code];
			string nickname = string.Empty;
			if (enemy.type == 3) {
				myParent.Find ("bg").GetComponent<Image> ().sprite = enemy_bg [2];
				nickname = Singleton<Config>.Instance.getBossName();
				SetName ("<color=red>"+nickname+"</color>");
				// The generated name is written back into the shared enemy config entry, so any
				// later reader of that entry sees the same name.
				enemy.name=nickname;
			} else if (enemy.type == 2) {
				myParent.Find ("bg").GetComponent<Image> ().sprite = enemy_bg [1];
				nickname = Singleton<Config>.Instance.getName();
				SetName ("<color=#FFC0CB>"+nickname+"</color>");
				enemy.name=nickname;
			} else {
				// Ordinary enemies have no mp bar shown; only types 2 and 3 keep it.
				myMp.gameObject.SetActive(false);
				myParent.Find ("bg").GetComponent<Image> ().sprite = enemy_bg [0];
				nickname = Singleton<Config>.Instance.getName();
				SetName ("<color=#F7EED6>"+nickname+"</color>");//白色
				enemy.name=nickname;
			}
		}
	}

	public void onInitPKTerm(Transform parent, zTerm term){
		this.transform.SetParent(parent,false);
		rectTrans=this.gameObject.GetComponent<RectTransform>();
		this.rectTrans.anchoredPosition = new Vector2(140 + term.x * 200, -140 - term.y * 200);
		this.x = term.x;
		this.y = term.y;
		id = term.code;
		hp = term.hp;
		mp = term.mp;
		currHp = term.hp;
		currMp = term.mp;
		NoId = term.No;

		// A name is shown in red when the term's owner differs from the local player's uid turned
		// into a string.
		if (!(term.termname.Equals (Singleton<GsGameData>.Instance.GameProperty.GetIntValue ("uid").ToString ()))) {
			SetName("<color=red>" + term.name+ "</color>");
		}else{
			SetName(term.name);
		}

		if(term.life==1){	
			myParent.Find ("bg").GetComponent<Image> ().sprite = player_bg [0];
		}else if(term.life==3){
			myParent.Find ("bg").GetComponent<Image> ().sprite = player_bg [2];
		}
		OnInitMyHead(term.head);
	}

	public void onInitInfo(Transform parent, zTerm term){
		this.transform.SetParent(parent,false);
		rectTrans=this.gameObject.GetComponent<RectTransform>();
		// Uses an offset of 100 in place of 140, and sets no name, portrait or background, unlike
		// the other two init methods.
		this.rectTrans.anchoredPosition = new Vector2(100 + term.x * 200, -100 - term.y * 200);
		this.x = term.x;
		this.y = term.y;
		id = term.code;
		hp = term.hp;
		mp = term.mp;
		currHp = term.hp;
		currMp = term.mp;
		NoId = term.No;
	}

	private void SetName (string name)
	{
		myName.text = name;
	}

	private void OnInitMyHead(PlayerHead player = null){
		PlayerHead playerHead=null;
		sHeadIcon headIcon=headPanel.Find("head").GetComponent<sHeadIcon>();
		if (player != null) {
			playerHead = player;
		}else{
			// A null head is replaced by a random head, which is the case for every enemy.
			playerHead=Singleton<GsGameData>.Instance.RandHead();
		}
		headIcon.SetHeadImg(playerHead, false);
	}

	public void OnMove(int _x, int _y, TweenCallback myComplete){
		rectTrans.DOLocalMove (new Vector3(_x,_y,0), moveSpeed).OnComplete(myComplete);
	}

	public void OnAttack (TweenCallback myComplete,int mp=0, int douhit=0)
	{
		if(myComplete!= null){
			// Two yoyo loops of 0.35 seconds grow the token to 1.2 and shrink it back, so the
			// callback runs after 0.7 seconds.
			rectTrans.DOScale(new Vector3(1.2f, 1.2f, 0), 0.35f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnComplete(myComplete);
		}else{
			rectTrans.DOScale(new Vector3(1.2f, 1.2f, 0), 0.35f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
		}
		if (mp > 0 && currMp>0) {
			float xx=0;
			// The mp cost is clamped at zero. For example, currMp 30 with a cost of 50 gives
			// currMp 0 and a bar scale of 0.
			currMp = currMp > mp ? currMp - mp : 0;
			xx = (float)currMp / (float)this.mp;
			this.myMp.localScale = new Vector3(xx, xx, 1f);
		}


		if (douhit == 1) {
			OnDoubleAttack();
		}
	}



	/// <summary>
	/// hpvalue is the damage as a positive amount. Zero plays only the shake. Any other value
	/// lowers the hp bar at once, then shows a minus or crit number after the shake.
	/// </summary>
	public void Beingbeaten(int hpvalue, int crit, TweenCallback myComplete){
		if (hpvalue == 0) {
			rectTrans.DOLocalRotate(new Vector3(0, 0, 10), 0.1f).SetEase(Ease.InOutQuad).SetLoops(4, LoopType.Yoyo).OnComplete(myComplete);
		} else {
			OnBeiginBeatenHp(hpvalue*-1);
			rectTrans.DOLocalRotate(new Vector3 (0, 0, 10), 0.1f).SetEase(Ease.InOutQuad).SetLoops(4, LoopType.Yoyo).OnComplete(() => {
				OnReduction(4, hpvalue * -1, crit, myComplete); });
		}	
	}

	public void OnBeiginBeatenHp(int _value){
	
		float xx = 0;
		// A rise above max fills the bar and sets currHp to max; a fall to zero or below empties
		// the bar and sets currHp to 0. For example, hp 200, currHp 150 and a delta of -50 give
		// currHp 100 and a scale of 0.5.
		if(currHp+_value>hp){
			currHp=hp;
			xx=1f;
		}else if(currHp+_value <= 0){
			currHp = 0;
			xx = 0f;
		}else{
			currHp = currHp+_value;
			xx = (float)currHp/ (float)hp;
		}
		this.myHp.localScale = new Vector3(xx, xx, 1f);
	}

	public void OnBeiginBeatenMp(int _value){
		
		float xx = 0;
		// Clamps the same way as OnBeiginBeatenHp, but for mp and the mp bar.
		if(currMp+_value>mp){
			currMp=mp;
			xx=1f;
		}else if(currMp+_value <= 0){
			currMp = 0;
			xx = 0f;
		}else{
			currMp = currMp+_value;
			xx = (float)currMp/ (float)mp;
		}
		this.myMp.localScale = new Vector3(xx, xx, 1f);
	}
	
	public void BeingbeatenSkill(int atkMId, int skillId, int skillType, TweenCallback myComplete = null)
	{
		
		// After a 0.5 second delay, four 0.1 second yoyo loops rock the token, and then the skill
		// effect starts.
		rectTrans.DOLocalRotate(new Vector3(0, 0, 10), 0.1f).SetEase(Ease.InOutQuad).SetLoops(4, LoopType.Yoyo).SetDelay(0.5f).OnComplete(()=> {OnSkillShow(atkMId, skillId, skillType, myComplete);});

	}

	public void OnSkillShow (int atkMId, int skillId, int skillType, TweenCallback myComplete)
	{
		string iconStr = string.Empty;
		if (skillType == 1) {
			if (skillId != 0) {
				zSkillCfg skillCfg = Singleton<GsGameData>.Instance.skillCfgMap_1[skillId];
				iconStr = skillCfg.icon;
			}
		} else if (skillType == 2) {
			// Type 2 skills build their icon key from the id. For example, skill 5 gives
			// "ZC90005".
			iconStr = "ZC" + (90000 + skillId).ToString();
		}

		GameObject obj = Instantiate(Resources.Load("Prefabs/Attack/skilleff")) as GameObject;
		obj.transform.SetParent(skillPanel, false);
		Image skillImg = obj.GetComponent<Image>();
		Debuger.Log("iconStr:"+iconStr);
		// A skill with no icon key shows the bare effect; any other key must exist in skillResMap.
		if (iconStr != string.Empty) {
			skillImg.sprite = Singleton<GsResourceManager>.Instance.skillResMap[iconStr];
		}
		// The effect fades out over 0.75 seconds and is then destroyed before the callback runs.
		skillImg.DOColor(new Color(skillImg.color.r, skillImg.color.g, skillImg.color.b, 0), 0.75f).OnComplete(()=>{OnSkillShowComplete(obj, myComplete);});
	}

	public void OnSkillShowComplete (GameObject obj, TweenCallback myComplete)
	{
		if (obj!=null) {
			Destroy(obj);
		}
		if(myComplete!=null){
			myComplete();
		}
	}

	public void OnReduction(int effType, int value, int crit=0, TweenCallback myComplete = null)
	{
		GameObject obj = null;
		Text text = null;

		// A zero value shows no number and runs the callback right away.
		if (value == 0) {
			if(myComplete!=null){
				myComplete();
			}
			return;
		}

		// Moves this token to the top of the draw order so the floating number is not hidden by
		// the tokens next to it.
		transform.SetAsLastSibling();

		if (value > 0) {
			if (effType == 4) {
				obj = Instantiate(Resources.Load("Prefabs/Attack/AddHpText")) as GameObject;
			} else {
				obj = Instantiate(Resources.Load("Prefabs/Attack/AddMpText")) as GameObject;
			}
			text = obj.transform.Find("AddText").GetComponent<Text>();
			text.text = '+'.ToString();

		} else {
			// A crit text gets no sign, only the absolute value; plain texts start with "+" or
			// "-".
			if (crit==1){
				obj = Instantiate(Resources.Load("Prefabs/Attack/critText")) as GameObject;
				text = obj.transform.Find("myText").GetComponent<Text>();
			}else{
				if (effType == 4 || effType == 23) {
					obj = Instantiate(Resources.Load("Prefabs/Attack/MinusHpText")) as GameObject;
				} else {
					obj = Instantiate(Resources.Load("Prefabs/Attack/MinusMpText")) as GameObject;
				}
				
				text = obj.transform.Find("MinusText").GetComponent<Text>();
				text.text = '-'.ToString();
			}
		}
		obj.transform.SetParent(numPanel, false);
		int childCount=numPanel.childCount;
		// childCount already includes the new text, so subtracting one counts only the texts still
		// in the air. For example, with two texts already rising, the third starts at y 120 and
		// rises to 150 over 0.5 seconds.
		childCount--;
		obj.transform.localPosition =new Vector3(0,0+60*childCount,0);
		text.text += Mathf.Abs(value).ToString();
		obj.transform.DOLocalMove(new Vector3(0, obj.transform.localPosition.y+30, 0), 0.5f).OnComplete(()=>{OnReductionComplete(obj, myComplete);});
	}

	public void OnReductionComplete (GameObject obj, TweenCallback myComplete = null)
	{
		if (obj != null) {
			Destroy(obj);
		}
		// Used as the finish step by OnReduction, OnDodge, OnDoubleAttack and OnFanjiAttack, so
		// each of them puts the token back at its Start sibling index.
		transform.SetSiblingIndex(orderId);
		if(myComplete!=null){
			myComplete.Invoke();
		}
	}

	public void OnDodge(TweenCallback myComplete)
	{
		GameObject myobj = Instantiate(Resources.Load("Prefabs/Attack/atk_miss")) as GameObject;
		myobj.transform.SetParent(numPanel, false);

		myobj.transform.DOLocalMoveY(30, 0.5f).OnComplete(()=>{OnReductionComplete(myobj, myComplete);});
	}

	public void OnDoubleAttack()
	{
		GameObject myobj = Instantiate(Resources.Load("Prefabs/Attack/atk_lianji")) as GameObject;
		myobj.transform.SetParent(numPanel, false);

		myobj.transform.DOLocalMoveY(30, 0.5f).OnComplete(()=>{OnReductionComplete(myobj);});
	}

	public void OnFanjiAttack()
	{
		GameObject myobj = Instantiate(Resources.Load("Prefabs/Attack/atk_fanji")) as GameObject;
		myobj.transform.SetParent(numPanel, false);

		myobj.transform.DOLocalMoveY(30, 0.5f).OnComplete(()=>{OnReductionComplete(myobj);});
	}
	
	public void ShowSkillName(int skillId, int skillType)
	{
		

		skillObj = Instantiate(Resources.Load("Prefabs/Attack/skillname")) as GameObject;
		skillObj.transform.SetParent(numPanel, false);
		Text skilltext = skillObj.transform.Find("Text").GetComponent<Text>();

		string skillNameStr = string.Empty;
		if (skillType == 1) {
			// The colour table is indexed by quality_id minus one, so quality 1 uses entry 0.
			skillNameStr = "<color=" + Singleton<Config>.Instance.GAME_COLOR[Singleton<GsGameData>.Instance.skillCfgMap_1[skillId].quality_id - 1] + ">" + Singleton<GsGameData>.Instance.skillCfgMap_1[skillId].name + "</color>";
		} else if (skillType == 2) {
			skillNameStr = "<color=" + Singleton<Config>.Instance.GAME_COLOR[0] + ">" + Singleton<GsGameData>.Instance.skillCfgMap_1[skillId].name + "</color>";
		}
		skilltext.text = skillNameStr;

		// The label slides to x 0 in 0.2 seconds. One second later Do fades it out over 0.2
		// seconds and destroys it.
		skillObj.transform.DOLocalMoveX(0, 0.2f).OnComplete(()=>{OnUseSkillComplete(skillObj);});
	}

	public void OnUseSkillComplete (GameObject go)
	{
		Invoke("Do", 1);
	}

	public void Do ()
	{
		skillObj.GetComponent<Image>().CrossFadeAlpha(0, 0.2f, true);
		skillObj.transform.Find("Text").GetComponent<Text>().CrossFadeAlpha(0, 0.2f, true);
		Destroy(skillObj, 0.2f);
		CancelInvoke("Do");
	}
	
	public void AddBuff(int id)
	{
		
		// Buff id 0 and ids already shown are ignored. The icon sprite is looked up as "buff_"
		// followed by the id.
		if (buffMap.ContainsKey(id)||id==0) {
			return;
		}
		
		GameObject obj = Instantiate(Resources.Load("Prefabs/Attack/bufIcon")) as GameObject;
		obj.transform.SetParent(buffPanel, false);
		Image img = obj.GetComponent<Image>();
		string str = "buff_" + id;
		img.sprite = Singleton<GsResourceManager>.Instance.buffResMap[str];

		buffMap.Add(id, obj);
	}

	public void RemoveBuff(int id)
	{
		if (buffMap.ContainsKey(id)) {
			Destroy(buffMap[id]);
			buffMap.Remove(id);
		}
	}

	public void OnDie()
	{
		// Destroying the token also removes its children, including every buff icon and any
		// floating text still rising.
		Destroy(this.gameObject);
	}


	/// <summary>
	/// value is a signed change. effType 4 and 23 change hp, and 5 changes mp. The bar is updated
	/// before the number is shown. Any other effType only adds the icon and then runs the callback.
	/// </summary>
	public void OnBuff(int efficon, int effType, int value, int boutNum, int isShowValue, TweenCallback myComplete = null)
	{
		if (effType == 4 || effType == 23) {
			OnBeiginBeatenHp(value);
		}
		if (effType == 5) {
			OnBeiginBeatenMp(value);
		}
			
		AddBuff(efficon);
		if (effType == 4 || effType == 5 || effType == 23) {
			OnReduction(effType, value, 0, myComplete);

		} else if(myComplete!=null){
			myComplete();
		}

	}

	public void ClearAllBuff ()
	{ 
		if (buffMap.Count > 0) {

			// The keys are copied into a list first, because removing entries from a Dictionary
			// while looping over its own key collection throws InvalidOperationException.
			foreach (int key in new List<int>(buffMap.Keys)) {
				Destroy(buffMap[key]);
				buffMap.Remove(key);
			}
			buffMap.Clear();
		}
	}
}
