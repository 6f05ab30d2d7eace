/*
 * Builds one tutorial step from its guide config: initByCode looks the step up by code, then each
 * setup method parses one config string and places a UI element from it. Fields in a string are
 * split on commas and number pairs on underscores, so 10_20 means x 10 and y 20. The cat, target
 * and arrow images are created under imagePanel in that order, so later ones draw over earlier
 * ones. Finishing reports the stored code to TutorialManager before the panel closes, while a
 * plain close does not report it.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : GsUIForm {

    /// <summary>
    /// The guide code stored by initByCode; OnFinish reports it and the warnings in setupText name
    /// it.
    /// </summary>
    private int _code;
    private Button btnClose;
    private Button btnDone;
    private RectTransform textTransform;
    private Transform imagePanel;

    private void Awake() {
        myParentPanel = transform;
        btnClose = myParentPanel.Find("btn_close").GetComponent<Button>();
        btnDone = myParentPanel.Find("btn_done").GetComponent<Button>();
        textTransform = transform.Find("Text") as RectTransform;
        imagePanel = myParentPanel.Find("Panel");
    }


    public void initByCode(int code)
    {
        _code = code;
        zGuideCfg cfg = Singleton<GsGameData>.Instance.guideCfgMap[code];
        setupText(cfg.picdesc, cfg.bubblemodel);
        setupButton(cfg.buttonmodel,cfg.repeat);
        createCat(cfg.catmodel);
        createTarget(cfg.targetmodel);
        createArrow(cfg.arrowmodel);
    }

    /// <summary>
    /// bubblemodel has four fields. Field 0 is the position pair and field 1 the width, with the
    /// height forced to 0; field 3 is a pair that sets anchorMin only. For example,
    /// 10_20,300,0,0.5_1 puts the text at (10, 20), 300 wide, with anchorMin (0.5, 1). An empty
    /// string hides the text, and a wrong field count logs and leaves the text as the prefab has
    /// it.
    /// </summary>
    private void setupText(string text, string info)
    {
        if (info == string.Empty)
        {
            textTransform.gameObject.SetActive(false);
            return;
        }
        string[] arr1 = info.Split(',');
        if (arr1.Length != 4)
        {
            Debuger.LogWarning(_code + " guile bubblemodel error : " + info);
            return;
        }
        string[] tempXY = arr1[0].Split('_');
        string[] temp = arr1[3].Split('_');

        textTransform.localPosition = new Vector3(float.Parse(tempXY[0]), float.Parse(tempXY[1]));
        textTransform.sizeDelta = new Vector2(float.Parse(arr1[1]), 0);
        textTransform.anchorMin = new Vector2(float.Parse(temp[0]), float.Parse(temp[1]));
        textTransform.GetComponent<Text>().text = text;
    }


    /// <summary>
    /// buttonmodel has six fields: the position, size and anchor pairs of the done button, then the
    /// same three for the close button. An empty first or fourth field hides that button. Each
    /// anchor pair sets anchorMin and anchorMax alike, which pins the button to one point. With a
    /// wrong field count neither button is moved or wired, so both keep their prefab state.
    /// </summary>
    private void setupButton(string info,int repeat)
    {
        string[] arr1 = info.Split(',');
        if (arr1.Length != 6)
        {
            Debuger.LogWarning("guide button error : " + info);
            return;
        }
        if (arr1[0] == string.Empty)
        {
            btnDone.gameObject.SetActive(false);
        }
        else {
            string[] temp1 = arr1[0].Split('_');
            string[] temp2 = arr1[1].Split('_');
            string[] temp3 = arr1[2].Split('_');
            // Layout and showing happen only when all three pairs have two parts, but the click
            // handler below is set either way.
            if (temp1.Length == 2 && temp2.Length == 2 && temp3.Length == 2)
            {
                btnDone.gameObject.SetActive(true);
                RectTransform temp = btnDone.GetComponent<RectTransform>();
                temp.localPosition = new Vector3(float.Parse(temp1[0]), float.Parse(temp1[1]));
                temp.sizeDelta = new Vector2(float.Parse(temp2[0]), float.Parse(temp2[1]));
                temp.anchorMin = new Vector2(float.Parse(temp3[0]), float.Parse(temp3[1]));
                temp.anchorMax = new Vector2(float.Parse(temp3[0]), float.Parse(temp3[1]));
            }
            // When repeat is 0, done calls OnFinish and reports the step. Any other value makes
            // done only close the panel.
            if (repeat == 0)
            {
                EventTriggerListener.Get(btnDone.gameObject).onClick = OnFinish;
            }
            else
            {
                EventTriggerListener.Get(btnDone.gameObject).onClick = OnClose;
            }
        }

        if (arr1[3] == string.Empty)
        {
            btnClose.gameObject.SetActive(false);
        }
        else {
            string[] temp1 = arr1[3].Split('_');
            string[] temp2 = arr1[4].Split('_');
            string[] temp3 = arr1[5].Split('_');
            // For the close button, only the position and size pairs are checked before the layout
            // is applied.
            if (temp1.Length == 2 && temp2.Length == 2)
            {
                btnClose.gameObject.SetActive(true);
                RectTransform temp = btnClose.GetComponent<RectTransform>();
                temp.localPosition = new Vector3(float.Parse(temp1[0]), float.Parse(temp1[1]));
                temp.sizeDelta = new Vector2(float.Parse(temp2[0]), float.Parse(temp2[1]));
                temp.anchorMin = new Vector2(float.Parse(temp3[0]), float.Parse(temp3[1]));
                temp.anchorMax = new Vector2(float.Parse(temp3[0]), float.Parse(temp3[1]));
            }
            // Close always goes through OnFinish, whatever the value of repeat.
            EventTriggerListener.Get(btnClose.gameObject).onClick = OnFinish;
        }
    }

    /// <summary>
    /// targetmodel holds position, size and anchor pairs. A pair without exactly two parts keeps
    /// its default: 0 for position and size and 0.5 for the anchor. For example, 100_50,, gives a 0
    /// by 0 box at (100, 50) anchored at the centre.
    /// </summary>
    private void createTarget(string info)
    {
        if (info == string.Empty) {
            return;
        }

        float x = 0f;
        float y = 0f;
        float w = 0f;
        float h = 0f;
        float anchorX = 0.5f;
        float anchorY = 0.5f;
        string[] arr1 = info.Split(',');
        if (arr1.Length != 3)
        {
            Debuger.LogWarning("GuideCfg targetmodel error :" + info);
            return;
        }
        string[] temp = arr1[0].Split('_');
        if (temp.Length == 2)
        {
            x = float.Parse(temp[0]);
            y = float.Parse(temp[1]);
        }
        string[] temp1 = arr1[1].Split('_');
        if (temp1.Length == 2)
        {
            w = float.Parse(temp1[0]);
            h = float.Parse(temp1[1]);
        }
        string[] temp2 = arr1[2].Split('_');
        if (temp2.Length == 2)
        {
            anchorX = float.Parse(temp2[0]);
            anchorY = float.Parse(temp2[1]);
        }
        GameObject go = createGameObject("target", "box_select", x, y, w, h, 0, anchorX, anchorY);
        // Sliced lets the box_select frame stretch to the given size while its borders keep their
        // own size.
        go.GetComponent<Image>().type = Image.Type.Sliced;
    }


    /// <summary>
    /// arrowmodel needs at least five fields: sprite key, position pair, size pair, angle in
    /// degrees about z, and anchor pair. Fields past the fifth are ignored. Unlike the pairs, the
    /// angle is parsed as it stands.
    /// </summary>
    private void createArrow(string info)
    {
        if (info == string.Empty)
        {
            return;
        }
       
        float x = 0f;
        float y = 0f;
        float w = 0f;
        float h = 0f;
        float angle = 0f;
        float anchorX = 0.5f;
        float anchorY = 0.5f;

        string[] arr1 = info.Split(',');
        if (arr1.Length < 5)
        {
            Debuger.LogWarning("GuideCfg arrowmodel error :" + info);
            return;
        }
        string[] temp1 = arr1[1].Split('_');
        if (temp1.Length == 2)
        {
            x = float.Parse(temp1[0]);
            y = float.Parse(temp1[1]);
        }
        string[] temp2 = arr1[2].Split('_');
        if (temp2.Length == 2)
        {
            w = float.Parse(temp2[0]);
            h = float.Parse(temp2[1]);
        }
        string[] temp3 = arr1[4].Split('_');
        if (temp3.Length == 2)
        {
            anchorX = float.Parse(temp3[0]);
            anchorY = float.Parse(temp3[1]);
        }

        angle = float.Parse(arr1[3]);

        createGameObject("arrow", arr1[0], x, y, w, h,angle, anchorX, anchorY);
    }

    /// <summary>
    /// catmodel holds a sprite key, then position, size and anchor pairs, with the same defaults as
    /// the target.
    /// </summary>
    private void createCat(string info)
    {
        if (info == string.Empty)
        {
            return;
        }
        float x = 0f;
        float y = 0f;
        float w = 0f;
        float h = 0f;
        float anchorX = 0.5f;
        float anchorY = 0.5f;
        string[] arr1 = info.Split(',');
        if (arr1.Length != 4)
        {
            Debuger.LogWarning("GuideCfg catmodel error :" + info);
            return;
        }
        string[] temp = arr1[1].Split('_');
        if (temp.Length == 2)
        {
            x = float.Parse(temp[0]);
            y = float.Parse(temp[1]);
        }
        string[] temp1 = arr1[2].Split('_');
        if (temp1.Length == 2)
        {
            w = float.Parse(temp1[0]);
            h = float.Parse(temp1[1]);
        }
        string[] temp2 = arr1[3].Split('_');
        if (temp2.Length == 2)
        {
            anchorX = float.Parse(temp2[0]);
            anchorY = float.Parse(temp2[1]);
        }
        createGameObject("cat", arr1[0], x, y, w, h, 0, anchorX, anchorY);
    }

    /// <summary>
    /// Both anchors are set to the same point, so the position is measured from that point and
    /// sizeDelta is the full size. A sprite key missing from tutorialMap logs a warning and hides
    /// the object, but the object is still returned so callers can keep setting it up.
    /// </summary>
    private GameObject createGameObject(string name, string icon, float x, float y, float w, float h,float r, float anchorX, float anchorY)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(imagePanel, false);
        RectTransform temp = go.AddComponent<RectTransform>();
        Image image = go.AddComponent<Image>();
        temp.localPosition = new Vector3(x, y);
        temp.anchorMin = new Vector2(anchorX, anchorY);
        temp.anchorMax = new Vector2(anchorX, anchorY);
        temp.localEulerAngles = new Vector3(0, 0, r);
        temp.sizeDelta = new Vector2(w, h);
        if (Singleton<GsResourceManager>.Instance.tutorialMap.ContainsKey(icon))
        {
            image.sprite = Singleton<GsResourceManager>.Instance.tutorialMap[icon];
        }
        else {
            Debuger.LogWarning("guide has no sprite : "+icon);
            go.SetActive(false);
        }
        
        return go;
    }

    /// <summary>
    /// Reports _code before closing, so initByCode must have run first.
    /// </summary>
    public void OnFinish(GameObject go) {
        Singleton<TutorialManager>.Instance.finishGuile(_code);
        OnClose(go);
    }

    // Update is called once per frame
    void Update () {
	
	}
}
