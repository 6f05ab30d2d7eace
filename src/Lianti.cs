/*
 * Shows a member's lianti attribute points in two panels and lets the player pay to reroll them.
 * Init must run first, because it stores memberid, writes the title and creates the two four-slot
 * arrays that ShowLianTiInfo fills. The property panel shows the points held before the latest
 * refresh, and lv_property shows the member's current lianti_points. Each value appears as a '+n'
 * label that is hidden when the value is not positive. A reroll goes through a confirm dialog and
 * a server request, and on destroy an open juese_panel is told to refresh for the same member.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;

public class Lianti : GsUIForm {
	/// <summary>
	/// Set by Init and read by ShowLastInfo, the reroll request and OnDestory, so all of these need
	/// Init to have run.
	/// </summary>
	private int memberid;
	//panel
	private Text title;
	private Transform bottomPanel;
	//原属性
	private Transform porp_panel;
	private Transform img;
	//炼体属性
	private Transform lvprop_panel;
	private Text rootBoneText;   //根骨
	private Text strengthText;   //力道
	private Text internalWorkText;    //内功
	private Text bodyMethodText;    //身法
	private Text lv_rootBoneText;   //根骨
	private Text lv_strengthText;   //力道
	private Text lv_internalWorkText;    //内功
	private Text lv_bodyMethodText;    //身法
	private Button btn_Close;
	private Button btn_ReBuilding;
	/// <summary>
	/// Index order for both arrays is 0 strength, 1 body method, 2 internal work and 3 root bone,
	/// the same as lianti_points.
	/// </summary>
	private int[] cuurPoints;
	private int []lastPoints;

	public Lianti(){
	}

	void Awake(){
		myParentPanel = this.transform;
		bottomPanel = GameObject.Find ("bottomCanvas").transform;
		title = myParentPanel.Find("scrollView/title").GetComponent<Text> ();
		porp_panel = myParentPanel.Find ("scrollView/property");
		rootBoneText = porp_panel.Find("root_bone").GetComponent<Text>();
		bodyMethodText =porp_panel.Find("body_methods").GetComponent<Text>();
		internalWorkText =porp_panel.Find("internal_work").GetComponent<Text>();
		strengthText =porp_panel.Find("strength").GetComponent<Text>();
		img = myParentPanel.Find ("img");
		lvprop_panel = myParentPanel.Find ("scrollView/lv_property");
		lv_rootBoneText =lvprop_panel.Find("root_bone").GetComponent<Text>();
		lv_bodyMethodText =lvprop_panel.Find("body_methods").GetComponent<Text>();
		lv_internalWorkText =lvprop_panel.Find("internal_work").GetComponent<Text>();
		lv_strengthText =lvprop_panel.Find("strength").GetComponent<Text>();
		btn_Close = myParentPanel.Find ("bt_close").GetComponent<Button> ();
		EventTriggerListener.Get (btn_Close.gameObject).onClick = OnClose;
		btn_ReBuilding = myParentPanel.Find ("btn_rebuild").GetComponent<Button> ();
		btn_ReBuilding.onClick.AddListener (OnReBuilding);
	}

	//打开界面时初始化属性
	public void Init(int memberid){
		this.memberid = memberid;
		//从memberMap中取得角色
		zMember m = Singleton<GsGameData>.Instance.memberMap[memberid];
		int reincarnation = m.reincarnation;
		// The product is computed before it is joined to the text: reincarnation 2 gives 100*2*2 =
		// 400 points in the title, and 0 gives 0.
		title.text = "【" + reincarnation + "重】可随机分配" + 100*reincarnation * reincarnation+ "点基础属性";
		lastPoints = new int[4];
		cuurPoints = new int[4];
		ShowLianTiInfo (memberid);

	}

	//炼体最近一次数据
	public void ShowLastInfo(int []points){
		zMember lastMember = Singleton<GsGameData>.Instance.memberMap [memberid];
		rootBoneText.text = "根骨:" + lastMember.gengu_points.ToString ();
		bodyMethodText.text = "身法:" + lastMember.shenfa_points.ToString ();
		internalWorkText.text = "内功:" + lastMember.neigong_points.ToString ();
		strengthText.text = "力道:" + lastMember.lidao_points.ToString ();

		// The base values above come from the same memberMap entry as the lv panel, so only the
		// '+' labels differ between the two panels. A zero or negative slot hides its '+' child
		// instead of showing '+0'.
		if (points [3] > 0) {
			rootBoneText.transform.Find ("points").gameObject.SetActive (true);
			rootBoneText.transform.Find ("points").GetComponent<Text> ().text = "+" + points [3].ToString ();
		} else {
			rootBoneText.transform.Find ("points").gameObject.SetActive (false);
		}
		if (points [1] > 0) {
			bodyMethodText.transform.Find ("points").gameObject.SetActive (true);
			bodyMethodText.transform.Find ("points").GetComponent<Text> ().text = "+" + points [1].ToString ();
		} else {
			bodyMethodText.transform.Find ("points").gameObject.SetActive (false);
		}
		if (points [2] > 0) {
			internalWorkText.transform.Find ("points").gameObject.SetActive (true);
			internalWorkText.transform.Find ("points").GetComponent<Text> ().text = "+" + points [2].ToString ();
		} else {
			internalWorkText.transform.Find ("points").gameObject.SetActive (false);
		}
		if (points [0] > 0) {
			strengthText.transform.Find ("points").gameObject.SetActive (true);
			strengthText.transform.Find ("points").GetComponent<Text> ().text = "+" + points [0].ToString ();
		} else {
			strengthText.transform.Find ("points").gameObject.SetActive (false);
		}
	}

	//最新炼体数据
	public void ShowLianTiInfo(int memberid){
		//从memberMap中取得角色
		zMember m = Singleton<GsGameData>.Instance.memberMap [memberid];
		// lastPoints takes the same array reference as cuurPoints, and ShowLastInfo runs before
		// the loop below overwrites that array. The old panel therefore shows the values from the
		// previous call; right after Init they are all zero, so every '+' label there is hidden.
		lastPoints = cuurPoints;
		ShowLastInfo (lastPoints);
		for (int i = 0; i < 4; i++) {
			cuurPoints [i] = m.lianti_points [i];
		}
		lv_rootBoneText.text = "根骨:" + m.gengu_points.ToString ();
		lv_bodyMethodText.text = "身法:" + m.shenfa_points.ToString ();
		lv_internalWorkText.text = "内功:" + m.neigong_points.ToString ();
		lv_strengthText.text = "力道:" + m.lidao_points.ToString ();

		// Visibility is tested on m.lianti_points while the text reads cuurPoints; after the copy
		// above both hold the same values.
		if (m.lianti_points [3] > 0) {
			lv_rootBoneText.transform.Find ("points").gameObject.SetActive (true);
			lv_rootBoneText.transform.Find ("points").GetComponent<Text> ().text = "+" + cuurPoints [3];
		} else {
			lv_rootBoneText.transform.Find ("points").gameObject.SetActive (false);
		}
		if (m.lianti_points [1] > 0) {
			lv_bodyMethodText.transform.Find ("points").gameObject.SetActive (true);
			lv_bodyMethodText.transform.Find ("points").GetComponent<Text> ().text = "+" + cuurPoints [1].ToString ();
		} else {
			lv_bodyMethodText.transform.Find ("points").gameObject.SetActive (false);
		}
		if (m.lianti_points [2] > 0) {
			lv_internalWorkText.transform.Find ("points").gameObject.SetActive (true);
			lv_internalWorkText.transform.Find ("points").GetComponent<Text> ().text = "+" + cuurPoints [2].ToString ();
		} else {
			lv_internalWorkText.transform.Find ("points").gameObject.SetActive (false);
		}
		if (m.lianti_points [0] > 0) {
			lv_strengthText.transform.Find ("points").gameObject.SetActive (true);
			lv_strengthText.transform.Find ("points").GetComponent<Text> ().text = "+" + cuurPoints [0].ToString ();
		} else {
			lv_strengthText.transform.Find ("points").gameObject.SetActive (false);
		}
	}
	//点击随机炼体属性
	public void OnReBuilding(){
			// The balance check runs inside the confirm callback, so it uses the value held when
			// the player confirms. Below 50 under the "acer" key, only a message is shown and
			// nothing is sent.
			Singleton<UIManager>.Instance.ShowAlertView ("确认花费50元宝重新分配属性?", "提示", delegate(GameObject alertview) {
				if (Singleton<GsGameData>.Instance.GameProperty.GetIntValue ("acer") >= 50) {
					// Nothing here refreshes the panels; they change only when ShowLianTiInfo is
					// called again.
					Singleton<GsGameData>.Instance.gamenet.sendRebuildLianti (memberid);
				} else {
					Singleton<UIManager>.Instance.TestShowMessage (base.transform, "元宝不足");
				}
			});
	
	}

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	public override void OnDestory()
	{
		// The character panel is refreshed only when a form is registered under juese_panel;
		// otherwise nothing happens.
		if (Singleton<UIManager>.Instance.UIFormMap.ContainsKey( "juese_panel" ))
		{
			GameObject lbxdui = Singleton<UIManager>.Instance.UIFormMap["juese_panel"];
			PlayerProperty component = lbxdui.GetComponent<PlayerProperty>();
			component.ShowLianTiInfo(memberid);
		}

	}
}
