/*
 * Awake looks up each child control by a fixed path, caches the audio source of the object named
 * Main Camera, and wires the buttons and toggles. Start then copies the sound flags from
 * GsGameData into the toggles. The toggle handlers write those flags back, so each toggle and its
 * GsGameData flag change together. Leaving for login, redeeming a code and reincarnating each hand
 * the work to singletons for scene, UI and network, and keep no state in this form.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Settings form: shows the player's uid, toggles background music and sound effects, redeems a
/// gift code, returns to the login scene, and reincarnates the account (重生) once asked.
/// </summary>
public class SystemSet: GsUIForm {

    private Transform parentPanel;

    private Text playerID;
    private InputField CDkey;
    private Toggle music;
    private Toggle sound;

    private Button btnGetgift;
    private Button btnLogin;
    private Button btnReincarnation;
    private Button btnClose;

    /// <summary>
    /// This is the audio that the music toggle pauses and resumes.
    /// </summary>
    AudioSource cameraSource;

    // Use this for initialization
    void Awake() {
        parentPanel = this.transform;
        playerID = parentPanel.Find("playerID/text").GetComponent<Text>();
        CDkey = parentPanel.Find("InputField").GetComponent<InputField>();
        music = parentPanel.Find("musicswitch").GetComponent<Toggle>();
        sound = parentPanel.Find("soundswitch").GetComponent<Toggle>();
         
        btnGetgift = parentPanel.Find("btnGet").GetComponent<Button>();
        btnLogin = parentPanel.Find("btnlogin").GetComponent<Button>();
        btnReincarnation = parentPanel.Find("btnReincarnation").GetComponent<Button>();
        btnClose = parentPanel.Find("btnClose").GetComponent<Button>();

        cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
        btnGetgift.onClick.AddListener(onClickGet);
        btnLogin.onClick.AddListener(onClickLogin);
        btnReincarnation.onClick.AddListener(onClickReincarnation);
        EventTriggerListener.Get(btnClose.gameObject).onClick = OnClose;
        // The listeners are added in Awake so that the changes Start makes to isOn already reach
        // the handlers.
        music.onValueChanged.AddListener(delegate { this.changeMusicSwitch(); });
        sound.onValueChanged.AddListener(delegate { this.changeSoundSwitch(); });

    }

	void Start() {
        playerID.text = "我的编号：" + Singleton<GsGameData>.Instance.GameProperty.GetIntValue("uid");
        // Only the off case is pushed. Setting isOn to false raises onValueChanged, which runs
        // changeMusicSwitch to pause the audio and show the off images. When the flag is on, the
        // toggle keeps the state it had in the scene.
        if (!Singleton<GsGameData>.Instance.bgmSwitch) {
            music.isOn = false;
        }
        if (!Singleton<GsGameData>.Instance.effetMusicSwitch) {
            sound.isOn = false;
        }
	
	}

    // Update is called once per frame
    void Update() {

    }
    /// <summary>
    /// Writes the music flag and pauses or resumes the camera audio. The offimage and image1
    /// children are shown only while the toggle is off.
    /// </summary>
    void changeMusicSwitch() {
        Debuger.Log("changemusic");
        if (music.isOn)
        {
            Singleton<GsGameData>.Instance.bgmSwitch = true;
            Singleton<SoundManager>.Instance.continuePlayAudio(cameraSource);
            music.transform.Find("offimage").gameObject.SetActive(false);
            music.transform.Find("image1").gameObject.SetActive(false);

        }
        else {
            Singleton<GsGameData>.Instance.bgmSwitch = false;
            Singleton<SoundManager>.Instance.pausePlayAudio(cameraSource);
            music.transform.Find("offimage").gameObject.SetActive(true);
            music.transform.Find("image1").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Follows the music toggle's pattern, but only the flag and images change; no audio source is
    /// touched here.
    /// </summary>
    void changeSoundSwitch()
    {
        Debuger.Log("changesound");
        if (sound.isOn)
        {
            Singleton<GsGameData>.Instance.effetMusicSwitch = true;
            sound.transform.Find("offimage").gameObject.SetActive(false);
            sound.transform.Find("image1").gameObject.SetActive(false);
        }
        else
        {

            Singleton<GsGameData>.Instance.effetMusicSwitch = false;
            sound.transform.Find("offimage").gameObject.SetActive(true);
            sound.transform.Find("image1").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Switches to the login scene, closes every open form and then clears the game data.
    /// </summary>
    public void onClickLogin()
    {
        
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneId.GsLogin);
        Singleton<UIManager>.Instance.CloseAllForm();
        Singleton<GsGameData>.Instance.ClearData();
       
    }

    /// <summary>
    /// The account's character is taken away and a new one is created, so the player is asked first.
    /// </summary>
    public void onClickReincarnation()
    {
        // The reincarnation request goes out only from the alert's callback, and that callback
        // does not use its argument.
        Singleton<UIManager>.Instance.ShowAlertView("重生后将失去当前角色并重新创建，确定重生?", "重生", (a) => { Singleton<GsGameData>.Instance.gamenet.sendReincarnation(); });
    }

    public void onClickGet() {
        
        // Input made only of whitespace counts as empty, so it shows a prompt and the form stays
        // open. Otherwise the trimmed code is sent and the form closes.
        if (CDkey.text.Trim() != string.Empty) {
            string input = CDkey.text.Trim();
            GsGameData.Instance.gamenet.SendCDkey(input);
        

            OnClose(gameObject);
        }
        else {
            Singleton<UIManager>.Instance.TestShowMessage(transform, "请输入兑换码");
        }
    }
}
