/*
 * Shows the duel history panel: Awake finds the scroll content and wires the close button, and
 * Start asks the game network for the PK history. InitPkWarLog turns a JSON array into one row per
 * entry, with both players' heads, names, result images, prestige text and a replay button whose
 * name carries the entry id. Replay sends that id back, and OnInitWar opens a DuelWar view under
 * this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using System;

public class DuelAttackLog : MonoBehaviour {
	
	private Transform myParentPanel;
	private Transform content;

	public Sprite[] sprites;

	private Button btnClose;

	void Awake(){
		this.name = "DuelAttackLog";
		myParentPanel = this.transform;
		content = myParentPanel.Find("logscrollview/content");
		btnClose = this.myParentPanel.Find ("btnClose").GetComponent<Button> ();
		btnClose.onClick.AddListener (OnClose);
	}
	
	// Use this for initialization
	void Start () {
		// Only sends the request; the rows themselves are built by InitPkWarLog.
		Singleton<GsGameData>.Instance.gamenet.SendGetPkHistory();
	}

	public void InitPkWarLog(LitJson.JsonData myjson)
	{
		for(int i=0;i<myjson.Count;i++){
			GameObject item = Instantiate(Resources.Load("Prefabs/DuelGround/logitem")) as GameObject;
			item.transform.SetParent(content,false);

			GameObject player1head = Instantiate(Resources.Load ("Prefabs/head")) as GameObject;
			Transform head1 = item.transform.Find("player_1/head");
			player1head.transform.SetParent(head1,false);
			// One PlayerHead is reused for both icons: it is filled from diyface and applied to
			// the first icon, and only then overwritten from todiyface for the second.
			PlayerHead myhead = new PlayerHead();
			for(int j=0;j<7;j++){
				myhead.Heads[j] = (int)myjson[i]["diyface"][j];
			}
			player1head.GetComponent<sHeadIcon>().SetHeadImg(myhead,false);
			player1head.GetComponent<sHeadIcon>().setHeadBg(2);

			GameObject player2head = Instantiate(Resources.Load ("Prefabs/head")) as GameObject;
			Transform head2 = item.transform.Find("player_2/head");
			player2head.transform.SetParent(head2,false);
			for(int j=0;j<7;j++){
				myhead.Heads[j] = (int)myjson[i]["todiyface"][j];
			}
			player2head.GetComponent<sHeadIcon>().SetHeadImg(myhead,false);
			player2head.GetComponent<sHeadIcon>().setHeadBg(2);

			item.transform.Find("player_1/name").GetComponent<Text>().text = (string)myjson[i]["nickname"];
			item.transform.Find("player_2/name").GetComponent<Text>().text = (string)myjson[i]["tonickname"];
			// Only losses (iswin other than 1) swap in sprites[0] and sprites[1]; wins keep the
			// images already on the prefab.
			if(
			
				(int)myjson[i]["iswin"] != 1){
				item.transform.Find("player_1/image").GetComponent<Image>().sprite = sprites[0];
				item.transform.Find("player_2/image").GetComponent<Image>().sprite = sprites[1];
			}

			// If the row's uid is the local player's, a win shows winprestige and a loss shows
			// lostprestige; otherwise the mapping is inverted, so iswin 1 shows lostprestige.
			if((int)myjson[i]["uid"] == Singleton<GsGameData>.Instance.GameProperty.GetIntValue("uid")){ 
				if((int)myjson[i]["iswin"] == 1){
					item.transform.Find("weiwang").GetComponent<Text>().text = "威望:"+(int)myjson[i]["winprestige"];
				}
				else{
					item.transform.Find("weiwang").GetComponent<Text>().text = "威望:"+(int)myjson[i]["lostprestige"];
				}
			}
			else{
				if((int)myjson[i]["iswin"] == 1){
					item.transform.Find("weiwang").GetComponent<Text>().text = "威望:"+(int)myjson[i]["lostprestige"];
				}
				else{
					item.transform.Find("weiwang").GetComponent<Text>().text = "威望:"+(int)myjson[i]["winprestige"];
				}
			}

			Button btnReplay = item.transform.Find ("replay").GetComponent<Button> ();
			// A name such as replay_42 is split on '_' by OnClickPlay, which parses element 1, so
			// no other underscore may come before the id.
			btnReplay.name = btnReplay.name + "_"+(int)myjson[i]["id"];
			EventTriggerListener.Get (btnReplay.gameObject).onClick = OnClickPlay;
		}
	}

	public void OnClickPlay (GameObject go) { 
		string[] fullName = go.name.Split('_');
		Singleton<GsGameData>.Instance.gamenet.SendGetPkWarByID(int.Parse(fullName[1]));
	}

	public void OnInitWar(LitJson.JsonData json)
	{
		GameObject war = Instantiate(Resources.Load("Prefabs/DuelGround/attack")) as GameObject;
		war.transform.SetParent(myParentPanel, false);
		DuelWar warscript = war.GetComponent<DuelWar>();
		// Replays pass zero exp, prestige and soul and false, unlike the live fight in
		// DuelScript.InitPKWar.
		warscript.OnInit(json,0,0,0,false);
	}

	void OnDestory() { 

	}

	public void OnClose(){
		Destroy (this.gameObject);
	}

	void Update() {
	}
}
