/*
 * Drives the duel screen: Init reads win, loss, prestige and fight counts from JSON, starts a
 * countdown to the next two-hour refresh, highlights the prestige level and builds one challenger
 * row per pklist entry. A challenge click sends a fight request for the uid stored in the row's
 * name; after five fights it first goes through the tip panel and a balance check. InitPKWar
 * applies the result to the shared counters, locks the row, opens a DuelWar view and updates
 * members in GsGameData.memberMap. resetInfo has to run after the counters change so the labels
 * and level highlight follow them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;


public class DuelScript : GsUIForm {
	
	private Transform itemContent;
	private Transform levelContent;
	private Button btnWarLog;
	private Button btnRules;
	private Button btnClose;
	private Button btnCloseRules;
	private Transform rulesPanel;
	private Transform tipPanel;
	private Button btnCancel,btnOK;

	/// <summary>
	/// The challenge button last clicked; OnClickOK and InitPKWar read it, so they depend on a
	/// challenge click having come first.
	/// </summary>
	private GameObject currentPKitem;

	private Text winNum,failureNum,weiWang,winRate,remainNum,flashTime;

	public Sprite[] challengeImg = new Sprite[3];

	/// <summary>
	/// warNum is compared against 5 both for the remaining label and to decide whether a challenge
	/// needs the tip panel.
	/// </summary>
	private int win,lost,prestige,warNum;

	/// <summary>
	/// Only currentLevel is initialised to 1; it names the level_N image that is currently enlarged
	/// and that setprestigeLevel shrinks back.
	/// </summary>
	private int level,currentLevel = 1;
	private System.DateTime currentTime, nextTime;
	private bool isOver;
	
	/// <summary>
	/// Time left until nextTime, decremented once a second by CountDown.
	/// </summary>
	private int remainSeconds,remainHour,remainMimute;

	void Awake(){
		myParentPanel = this.transform;
		itemContent = myParentPanel.Find("challengerscrollview/content");
		levelContent = myParentPanel.Find("levelscrollview/content");
		rulesPanel = myParentPanel.Find("DuelRules");
		btnCloseRules = this.rulesPanel.Find ("btnClose").GetComponent<Button> ();
		btnCloseRules.onClick.AddListener (OnCloseRules);
		tipPanel = myParentPanel.Find("tipPanel");
		btnCancel = this.tipPanel.Find ("content/btnCancel").GetComponent<Button> ();
		btnCancel.onClick.AddListener (OnCloseTip);
		btnOK = this.tipPanel.Find ("content/btnOK").GetComponent<Button> ();
		btnOK.onClick.AddListener (OnClickOK);
		winNum = myParentPanel.Find("infoPanel/win").GetComponent<Text>();
		failureNum = myParentPanel.Find("infoPanel/failure").GetComponent<Text>();
		weiWang = myParentPanel.Find("infoPanel/weiwang").GetComponent<Text>();
		winRate = myParentPanel.Find("infoPanel/winrate").GetComponent<Text>();
		remainNum = myParentPanel.Find("infoPanel/remain").GetComponent<Text>();
		flashTime = myParentPanel.Find("infoPanel/flashtime").GetComponent<Text>();
		btnWarLog = myParentPanel.Find("infoPanel/logattack").GetComponent<Button>();
		btnWarLog.onClick.AddListener(OnClickWarLog);
		btnRules = myParentPanel.Find("infoPanel/ruleinfo").GetComponent<Button>();
		btnRules.onClick.AddListener(OnClickRules);
		btnClose = myParentPanel.Find("btnClose").GetComponent<Button>();
		EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
	}
	
	// Use this for initialization
	void Start () {

	}

	public void Init(LitJson.JsonData myjson){
		InitTimer();
		win = (int)myjson["winnum"];
		lost = (int)myjson["lostnum"];
		prestige = (int)myjson["prestige"];
		warNum = (int)myjson["warnum"];
		// level_1 is enlarged first because setprestigeLevel returns early on an unchanged level
		// and otherwise shrinks the currentLevel image, so the starting highlight has to exist
		// already.
		RectTransform levelTran = levelContent.Find("level_"+currentLevel+"/levelimage").GetComponent<RectTransform>();
		levelTran.localScale = new Vector3(1.5f,1.5f,1);
		resetInfo();
		LitJson.JsonData list = myjson["pklist"];
		for(int i=0;i < list.Count;i++){
			GameObject item = Instantiate(Resources.Load("Prefabs/DuelGround/playeritem")) as GameObject;
			item.transform.SetParent(itemContent,false);
			// Instantiated objects carry (Clone), so a row becomes e.g. playeritem(Clone)_1001,
			// and onClickChallenge splits the button's parent name on '_' to recover 1001.
			item.name = item.name + "_"+(int)list[i]["uid"];

			Text name = item.transform.Find("name").GetComponent<Text>();
			name.text = (string)list[i]["nickname"];
			Text combat = item.transform.Find("combat/text").GetComponent<Text>();
			combat.text = (int)list[i]["termforce"]+"";
			Text winRate = item.transform.Find("winrate").GetComponent<Text>();
			winRate.text = "胜率:" + (int)list[i]["winRate"]+"%";
			Text win = item.transform.Find("win").GetComponent<Text>();
			win.text = "胜:"+(int)list[i]["winnum"];
			Text lost = item.transform.Find("failure").GetComponent<Text>();
			lost.text = "败:"+(int)list[i]["lostnum"];

			GameObject head = Instantiate(Resources.Load("Prefabs/head")) as GameObject;
			Transform parent = item.transform.Find("head");
			head.transform.SetParent(parent,false);
			PlayerHead playerhead = new PlayerHead();
			for(int j=0;j<7;j++){
				playerhead.Heads[j] = (int)list[i]["diyface"][j];
			}
			head.GetComponent<sHeadIcon>().SetHeadImg(playerhead,false);
			head.GetComponent<sHeadIcon>().setHeadBg(2);

			// iswin -1 is the only state that wires a click handler; 0 and any other value grey
			// the head and show challengeImg[1] or challengeImg[2] instead.
			if((int)list[i]["iswin"] == -1){
				Button challenge = item.transform.Find("btnchallenge").GetComponent<Button>();
				EventTriggerListener.Get(challenge.gameObject).onClick = onClickChallenge;
			}
			else if((int)list[i]["iswin"] == 0){
				head.GetComponent<sHeadIcon>().setGrey(true);
				item.transform.Find("btnchallenge").GetComponent<Image>().sprite = challengeImg[1];
			}
			else{
				head.GetComponent<sHeadIcon>().setGrey(true);
				item.transform.Find("btnchallenge").GetComponent<Image>().sprite = challengeImg[2];
			}


		}
	}

	private void InitTimer(){
		currentTime = System.DateTime.Now;  
		int year = currentTime.Year;
		int month = currentTime.Month;
		int day = currentTime.Day;
		int hour = currentTime.Hour; 
		int minute = currentTime.Minute;

		// nextTime is the next even hour: at 13:25 the odd branch gives 14:00 (0h35m left), at
		// 14:25 the even branch gives 16:00, and at 22:xx or 23:xx the hour would reach 24, so
		// next-day midnight is used.
		if (hour%2 == 0)
		{
			if (hour+2 < 24)
			{
				nextTime = new System.DateTime(year,month,day,hour+2,0,0);
			}
			else
			{
				nextTime = currentTime.Date.AddDays(1);
			}
		}
		else
		{
			if (hour+1 < 24)
			{
				nextTime = new System.DateTime(year,month,day,hour+1,0,0);
			}
			else
			{
				nextTime = currentTime.Date.AddDays(1);
			}
		}
		
		TimeSpan timeSpan = nextTime.Subtract(currentTime);
		
		setFlashTime(timeSpan.Hours,timeSpan.Minutes);
		remainHour = timeSpan.Hours;
		remainMimute = timeSpan.Minutes;
		remainSeconds = timeSpan.Seconds;
		// CountDown runs at once and then every second until it cancels itself.
		InvokeRepeating("CountDown", 0, 1);
	}

	private void resetInfo() {
		winNum.text = "胜:" + win;
		failureNum.text = "败:" + lost;
		if(win == 0)
		{
			winRate.text = "胜率:0%";
		}else{
			// Integer division: 3 wins and 1 loss give 300/4 = 75; the win == 0 branch keeps a 0-0
			// record from dividing by zero.
			winRate.text = "胜率:"+ (win*100/(win+lost)).ToString(".#") + "%";
		}
		weiWang.text = "威望:"+prestige;
		// Five fights are free; the remaining count is never shown below 0.
		if(warNum >= 5)
		{
			remainNum.text = "挑战剩余:0";
		}else{
			remainNum.text = "挑战剩余:"+(5-warNum);
		}

		// Maps prestige to levels 1-10 by thresholds, e.g. 800 falls in 750-1399 and gives level
		// 3; negative prestige matches no branch and stays at level 1.
		int level = 1;
		if (prestige >= 0 && prestige < 300) {
			level = 1;
		}
		else if (prestige >= 300 && prestige < 750){
			level = 2;
		}
		else if (prestige >= 750 && prestige < 1400){
			level = 3;
		}
		else if (prestige >= 1400 && prestige < 2500){
			level = 4;
		}
		else if (prestige >= 2500 && prestige < 4000){
			level = 5;
		}
		else if (prestige >= 4000 && prestige < 6300){
			level = 6;
		}
		else if (prestige >= 6300 && prestige < 10000){
			level = 7;
		}
		else if (prestige >= 10000 && prestige < 15000){
			level = 8;
		}
		else if (prestige >= 15000 && prestige < 23000){
			level = 9;
		}
		else if (prestige >= 23000){
			level = 10;
		}
		setprestigeLevel(level);
	}

	public void setprestigeLevel(int level){
		// Returning early avoids shrinking and re-enlarging the same image.
		if(level == currentLevel) {
			return;
		}
		RectTransform levelTran = levelContent.Find("level_"+currentLevel+"/levelimage").GetComponent<RectTransform>();
		levelTran.localScale = new Vector3(1,1,1);

		currentLevel = level;
		RectTransform level_ = levelContent.Find("level_"+level+"/levelimage").GetComponent<RectTransform>();
		level_.localScale = new Vector3(1.5f,1.5f,1);
	}

	private void setFlashTime(int hour, int minute){
		// Minutes are zero-padded to two digits, while the hour always gets a literal 0 prefix.
		string mm = minute > 9 ? minute.ToString()  : "0" + minute;
		flashTime.text = "刷新 0" + hour+":"+mm;
	}

	private void CountDown()
	{
		// Seconds wrap to 60, and the label is refreshed only when a minute boundary passes.
		remainSeconds --;

		if (remainSeconds <= 0) {
			remainSeconds = 60;
			remainMimute --;
			
			if(remainMimute < 0) {
				remainMimute = 59;
				remainHour -- ;
				// Hours going negative means the refresh time has been reached: the timer stops
				// and a new challenger list is requested.
				if(remainHour < 0) {
					remainMimute = 0;
					CancelInvoke ("CountDown");
					Singleton<GsGameData>.Instance.gamenet.SendGetPkList();
					isOver = true;
				}
			}
			
			setFlashTime(remainHour,remainMimute);
		}

	}

	public void onClickChallenge (GameObject go) {
		// go is the challenge button, so its parent is the row whose name ends in _uid.
		string[] fullName = go.transform.parent.name.Split('_');
		currentPKitem = go;
		if (warNum < 5)
		{
			// Under five fights the request goes out directly; otherwise the tip panel hands it to
			// OnClickOK.
			Singleton<GsGameData>.Instance.gamenet.SendGetPkWar(int.Parse(fullName[1]));
		}
		else
		{
			tipPanel.gameObject.SetActive(true);
		}
	}

	private void OnCloseTip(){
		tipPanel.gameObject.SetActive (false);
	}

	private void OnClickOK(){
		int money = Singleton<GsGameData>.Instance.GameProperty.GetIntValue ("acer");
		// Needs at least 5 in the acer property to resend the request for the stored
		// currentPKitem; otherwise a message is shown and the panel closes.
		if (money >= 5)
		{
			OnCloseTip();
			string[] fullName = currentPKitem.transform.parent.name.Split('_');
			Singleton<GsGameData>.Instance.gamenet.SendGetPkWar(int.Parse(fullName[1]));
		}
		else
		{
			Singleton<UIManager>.Instance.ShowMessage("元宝不足");
			OnCloseTip();
		}
	}

	public void InitPKWar(LitJson.JsonData json){
		LitJson.JsonData playerlist = json["expinfo"];
		int exp = (int)json["exp"];
		int winid = (int)json["winid"];

		int prestigechange;
		int soul = 0;
		// soul stays 0 when the response has no prop entry.
		if(json.Contains("prop")){
			soul = (int)json["prop"]["code"];
		}

		// Every finished fight counts towards warNum, whatever the outcome.
		warNum ++;
		if(winid == Singleton<GsGameData>.Instance.GameProperty.GetIntValue("uid")){
			win ++;
			
			prestigechange = (int)json["winprestige"];
			prestige += prestigechange;

			currentPKitem.GetComponent<Image>().sprite = challengeImg[2];
		}else{
			lost ++;
			prestigechange = (int)json["lostprestige"];
			prestige += prestigechange;

			// Only the loss branch clamps prestige at 0, e.g. 100 plus a lostprestige of -150
			// gives 0.
			if(prestige < 0) {
				prestige = 0;
			}

			currentPKitem.GetComponent<Image>().sprite = challengeImg[1];
		}
		GameObject war = Instantiate(Resources.Load("Prefabs/DuelGround/attack")) as GameObject;
		war.transform.SetParent(myParentPanel, false);
		DuelWar warscript = war.GetComponent<DuelWar>();
		// The live fight passes exp, the prestige change, the soul code and true, unlike replays
		// from the log.
		warscript.OnInit(json,(int)json["exp"],prestigechange,soul,true);

		// The row's head is found by Unity's (Clone) suffix and greyed, and removing
		// EventTriggerListener stops this button from starting another challenge.
		currentPKitem.transform.parent.Find("head/head(Clone)").GetComponent<sHeadIcon>().setGrey(true);
		Destroy(currentPKitem.GetComponent<EventTriggerListener>());

		// Must follow the counter updates so the labels and the level highlight reflect this
		// fight.
		resetInfo();

		
		for (int i =0 ;i < playerlist.Count; i ++) {
			zMember member = Singleton<GsGameData>.Instance.memberMap[(int)playerlist[i]["playerid"]];
			int change = (int)playerlist[i]["levelnum"];
			// A positive levelnum adds levels and requests the member's info again; otherwise only
			// the exp gain is added locally.
			if(change > 0){
				member.level += change;
				Singleton<GsGameData>.Instance.gamenet.SendGetPlayerInfo(member.id);
			}
			else{
				member.exp += (int)playerlist[i]["exp"];
			}
		}
	}

	private void OnClickRules(){
		rulesPanel.gameObject.SetActive(true);
	}

	private void OnCloseRules(){
		rulesPanel.gameObject.SetActive(false);
	}

	private void OnClickWarLog(){
		// Each click instantiates a new AttackLog prefab under this form.
		GameObject war_log = Instantiate(Resources.Load("Prefabs/DuelGround/AttackLog")) as GameObject;
		war_log.transform.SetParent(myParentPanel, false);
	}
	
	void Update() {
	}
}
