/*
 * Builds the formation screen: on Awake it finds ten drop slots, puts a head icon in each slot
 * whose formation value is 1 to 5 for the member whose place matches that value, and wires the
 * close button. On destroy it clears the tracked head list and, if isDrag has been set, sends the
 * shared myFormation array to the server once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using DG.Tweening;

public class Formation : GsUIForm {

	private Button btnClose;
	public int[] pos;
	public List<GameObject> myHeadList;
	public bool isDrag;
	public Transform[] trans = new Transform[10];

	// Use this for initialization
	void Start () {
		myHeadList = new List<GameObject>();
		pos = new int[10];
	}

	// Update is called once per frame
	void Update () {
	
	}

	public override void Awake(){
		myParentPanel = transform;
		
		btnClose = myParentPanel.Find ("btnClose").GetComponent<Button>();

		for (int i = 0; i < trans.Length; i++) {
			// Slot i maps to child drag_(i+1), so trans[0] is drag_1 and trans[9] is drag_10.
			trans[i] = myParentPanel.Find("formation/drag_"+ (i+1)); 
		}

		for (int i = 0; i < Singleton<GsGameData>.Instance.myFormation.Length; i++) {
			// Example: myFormation[3] == 2 puts the head of every member with place 2 under
			// trans[3] (drag_4); values outside 1 to 5 leave that slot empty.
			if (Singleton<GsGameData>.Instance.myFormation [i] >= 1 && Singleton<GsGameData>.Instance.myFormation [i] <= 5) {
				for (int j = 0; j < Singleton<GsGameData>.Instance.memberList.Count; j++) {
					zMember member =  Singleton<GsGameData>.Instance.memberList [j];
					if(member.place == Singleton<GsGameData>.Instance.myFormation [i]){
						GameObject mCell = Instantiate (Resources.Load("Prefabs/head")) as GameObject;
						mCell.GetComponent<sHeadIcon>().SetHeadImg(member.mHead,false);
						mCell.GetComponent<sHeadIcon>().setHeadBg(member.life);
						mCell.GetComponent<sHeadIcon>().setName(member.nickname);
						mCell.transform.SetParent(trans[i],false);
					}
					
				}
			}
			
		}
		
		EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
	}

	public override void OnDestory(){

		if (myHeadList != null) {
			
			for (int i = 0; i < myHeadList.Count; i++) {
				
				GameObject go = myHeadList[i];
				
				Destroy(go);
			}
			
			myHeadList.Clear();
			
			myHeadList = null;
		}


		if (isDrag) {
			Singleton<GsGameData>.Instance.gamenet.SendFormationChangePos (Singleton<GsGameData>.Instance.myFormation);
			isDrag = false;
		}

	
	}
}
